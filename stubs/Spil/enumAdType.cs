// Stand-in for the Spil Games SDK (SpilGames.Unity.Base.SDK.enumAdType): the ad kinds.
namespace SpilGames.Unity.Base.SDK
{
    public enum enumAdType
    {
        RewardVideo,
        Interstitial,
        MoreApps
    }
}
