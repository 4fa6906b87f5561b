// Stand-in for the Spil Games SDK (SpilGames.Unity.Helpers.GameData.TrackingCurrency): a currency line of a wallet event.
namespace SpilGames.Unity.Helpers.GameData
{
    public class TrackingCurrency
    {
        public string name;

        public int currentBalance;

        public int delta;

        public int type;
    }
}
