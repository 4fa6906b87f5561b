// Stand-in for the game's server: one signed-in player, kept in memory.
namespace GameServer
{
    public class Account
    {
        public int Id;
        public string LoginToken;
        public string AccessToken;
        public string Name;
        public string FacebookId = string.Empty;
        public string PlayerDataJson = string.Empty;
    }
}
