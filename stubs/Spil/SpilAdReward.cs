// Stand-in for the Spil Games SDK (SpilGames.Unity.Base.SDK): the reward part of an ad finished response.
namespace SpilGames.Unity.Base.SDK
{
    public class SpilAdReward
    {
        public int reward;
    }
}
