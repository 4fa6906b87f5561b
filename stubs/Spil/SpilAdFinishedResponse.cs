// Stand-in for the Spil Games SDK (SpilGames.Unity.Base.SDK.SpilAdFinishedResponse): what OnAdFinished reports.
using System;

namespace SpilGames.Unity.Base.SDK
{
    /// <summary>
    /// type is the ad type's name ("rewardVideo", "interstitial", "moreApps"), reason how it
    /// ended ("close" when watched to the end, "dismiss" when left early).
    /// </summary>
    public class SpilAdFinishedResponse
    {
        public string type;

        public string reason;

        public SpilAdReward reward;

        public enumAdType GetTypeAsEnum()
        {
            if (string.Equals(type, "interstitial", StringComparison.OrdinalIgnoreCase))
            {
                return enumAdType.Interstitial;
            }
            if (string.Equals(type, "moreApps", StringComparison.OrdinalIgnoreCase))
            {
                return enumAdType.MoreApps;
            }
            return enumAdType.RewardVideo;
        }
    }
}
