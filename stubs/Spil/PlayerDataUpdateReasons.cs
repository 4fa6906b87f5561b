// Stand-in for the Spil Games SDK (SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons): wallet update reason names.
namespace SpilGames.Unity.Helpers.PlayerData
{
    public static class PlayerDataUpdateReasons
    {
        public static readonly string RewardAds = "Reward Ads";
        public static readonly string ItemBought = "Item Bought";
        public static readonly string ItemSold = "Item Sold";
        public static readonly string EventReward = "Event Reward";
        public static readonly string LoginReward = "Login Reward";
        public static readonly string IAP = "IAP";
        public static readonly string ItemUpgrade = "Item Upgrade";
        public static readonly string BonusFeatures = "Bonus Features";
        public static readonly string Trade = "Trade";
        public static readonly string ClientServerMismatch = "Client Server Mismatch";
        public static readonly string ItemPickedUp = "Item Picked Up";
        public static readonly string ServerUpdate = "Server Update";
    }
}
