/*
 * Collects currency and item changes in a static queue keyed by reason string, then sends each
 * reason's batch as one wallet/inventory event through SpilEvents. Callers queue any number of
 * changes with QueueWalletCurrencyEvent or QueueWalletInventoryEvent, then call SendWalletEvent
 * with the same reason, which sends that batch and removes it. ResetWalletQueue drops a batch
 * without sending it. A batch keeps the location given by the first queue call for its reason.
 * GetRewardReasonString builds reason strings for reward sources, and LogQueues prints batches
 * still waiting, with a rate limit so the log is not flooded.
 */
using System;
using System.Collections.Generic;
using SpilGames.Unity.Helpers.GameData;
using SpilGames.Unity.Helpers.PlayerData;
using UnityEngine;

public class SpilWalletUtil {

    /// <summary>
    /// Reason strings taken from the SDK's PlayerDataUpdateReasons. They are static fields rather
    /// than const, so they are read when the class is first initialized. Like the constants below,
    /// they serve as keys into the queue.
    /// </summary>
    public static string Reason_RewardAds = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.RewardAds;
    public static string Reason_ItemBought = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemBought;
    public static string Reason_ItemSold = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemSold;
    public static string Reason_EventReward = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.EventReward;
    public static string Reason_LoginReward = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.LoginReward;
    public static string Reason_IAP = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.IAP;
    public static string Reason_ItemUpgrade = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemUpgrade;
    public static string Reason_BonusFeatures = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.BonusFeatures;
    public static string Reason_Trade = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.Trade;
    public static string Reason_ClientServerMismatch = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ClientServerMismatch;
    public static string Reason_ItemPickedUp = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ItemPickedUp;
    public static string Reason_ServerUpdate = SpilGames.Unity.Helpers.PlayerData.PlayerDataUpdateReasons.ServerUpdate;


    /// <summary>
    /// Game-specific reasons. Each reason is both the event's reason text and the key of its batch,
    /// so two flows that use the same reason at overlapping times add to the same batch.
    /// </summary>
    public const string Reason_Merge = "Client-Server Merge";
    public const string Reason_Cheat = "Cheat";
    public const string Reason_StartNormalGame = "Start Normal Game";
    public const string Reason_StartEndlessGame = "Start Endless Game";
    public const string Reason_StartUserCreatedGame = "Start User Created Game";
    public const string Reason_RetryGame = "Retry Game";
    public const string Reason_RetryGameDailyChallenge = "Retry Daily Challenge Ingame";
    public const string Reason_LivesRefilled = "Refill Lives";
    public const string Reason_LevelShare = "Shared Level";
    public const string Reason_DailyLogin = "Daily Login";
    public const string Reason_AutomaticTicketRefill = "Automatic Ticket Refill";
    public const string Reason_PowerupUsed = "Powerup Used";
    public const string Reason_ChestTimerSkip = "Chest Timer Skip";
    public const string Reason_ChestOpen = "Chest Open";
    public const string Reason_StartDailyChallenge = "Start Daily Challenge Race";
    public const string Reason_TryOutPurchase = "Try-out Purchase";
    public const string Reason_TicketPurchase = "Ticket Purchase";
    public const string Reason_UnlockNextLevel = "Unlock Next Level";
    public const string Reason_DoubleRewards = "Chest Double Reward Button";
    public const string Reason_DiamondsButtonSelection = "Diamonds Button ( Selection Screen )";
    public const string Reason_DiamondsButtonStore = "Diamonds Button ( Store Screen )";
    public const string Reason_DiamondsButtonMainMenu = "Diamonds Button ( Main Menu Screen )";
    public const string Reason_TryOutSelectionScreen = "Try-out Button ( Selection Screen )";
    public const string Reason_TryOutRecommended = "Try-out Button ( Recommended Popup )";
    public const string Reason_TryOutGameFailed = "Try-out Button ( Game Failed Screen )";
    public const string Reason_NotEnoughTickets = "Not Enough Tickets";
    public const string Reason_SpinAgain = "Spin Again Button";
    public const string Reason_TicketRefillOutOfLives = "Ticket Refill ( Out of lives screen )";
    public const string Reason_CoinDoublerResultsScreen = "Coin Doubler ( Results screen )";
    public const string Reason_MultiplayerRetry = "Multiplayer Retry Button";
    public const string Reason_UpgradeStat = "Stat Upgrade";
    

    /// <summary>
    /// Location strings passed with queued changes. A batch keeps only the first location given for
    /// its reason.
    /// </summary>
    public const string Location_Merge = "Merge";
    public const string Location_Cheat = "Cheat";
    public const string Location_Menu = "Menu";
    public const string Location_OutOfLives = "Out of Lives";
    public const string Location_GameOverOutOfLives = "Game Over Out of Lives";
    public const string Location_Store = "Store";
    public const string Location_InitialUnlock = "Default Unlock";
    public const string Location_IAPPackUnlock = "IAP Pack Unlock";
    public const string Location_TestComplete = "Level Test Complete";
    public const string Location_Ingame = "Ingame";
    public const string Location_DailyChallenge = "DailyChallenge";
    public const string Location_CharacterSelect = "Character Selection";
    public const string Location_RideSelect = "Ride Selection";
    public const string Location_PackSelect = "Pack Selection";
    public const string Location_Paused = "Game Paused";
    public const string Location_Results = "Game Results";
    public const string Location_ChestScreenAfterResults = "Game Chest Screen After Results";
    public const string Location_LevelSelect = "Level Select";
    public const string Location_Powerup = "Powerup";
    public const string Location_IAPPackView = "IAP Pack View";
    public const string Location_PushNotification = "Push Notification";
    public const string Location_TryOutOffer = "Try Out Offer";
    public const string Location_AddCurrencyViaPopup = "Add Currency Via Popup";
    public const string Location_UnlockAllWorldsPopup = "Unlock All Worlds Popup";
    public const string Location_LimitedTimeOfferOneHour = "Limited time offer ( 1 Hour promotion )";


    /// <summary>
    /// The member name becomes the tracked currency name and its integer value (Gold 0, Diamond 1,
    /// Ticket 2) becomes the tracked type, so reordering the members changes what is reported.
    /// </summary>
    public enum CurrencyType {
        Gold,
        Diamond,
        Ticket
    }

    public enum TrackingItemType {
        Consumable = 1,
        Booster = 2,
        Permanent = 3
    }

    // ======================

    private class TrackingData {
        /// <summary>
        /// One pending batch for one reason: the location fixed when the batch is created, plus the
        /// item and currency entries in the order they were queued.
        /// </summary>
        private string location;
        private List<TrackingItem> trackingItems = new List<TrackingItem>();
        private List<TrackingCurrency> trackingCurrencies = new List<TrackingCurrency>();

        public TrackingData(string location) {
            this.location = location;
        }

        public string Location { get { return location; } }

        public List<TrackingItem> TrackingItems { get { return trackingItems; } }

        public List<TrackingCurrency> TrackingCurrencies { get { return trackingCurrencies; } }

        /// <summary>
        /// Appends a new entry on every call and never merges repeated changes, so a reason that
        /// changes Gold twice sends two Gold entries. For example, Diamond with amount 40 and delta
        /// -10 becomes name "Diamond", currentBalance 40, delta -10, type 1.
        /// </summary>
        public void TrackCurrency(CurrencyType currencyType, int amount, int delta) {
            TrackingCurrency trackingCurrency = new TrackingCurrency() {
                name = currencyType.ToString(),
                currentBalance = amount,
                delta = delta,
                type = (int)currencyType
            };
            trackingCurrencies.Add(trackingCurrency);
        }

        /// <summary>
        /// Like TrackCurrency, appends one entry per call, using the identifier as the name, and
        /// never merges duplicates.
        /// </summary>
        public void TrackItem(string identifier, int amount, int delta, TrackingItemType type) {
            TrackingItem trackingItem = new TrackingItem() {
                name = identifier,
                amount = amount,
                delta = delta,
                type = (int)type
            };
            trackingItems.Add(trackingItem);
        }
    }

    // ======================

    private static Dictionary<string, TrackingData> trackingQueue = new Dictionary<string, TrackingData>();

    /// <summary>
    /// Gets or creates the batch for this reason and appends an item entry. The location argument
    /// is used only when the batch is created; it is ignored for a reason that already has a batch.
    /// </summary>
    public static void QueueWalletInventoryEvent(string reason, string location, string identifier, int amount, int delta, TrackingItemType type) {
        TrackingData trackingData = null;
        if (!trackingQueue.ContainsKey(reason)) {
            trackingData = new TrackingData(location);
            trackingQueue.Add(reason, trackingData);
        } else {
            trackingData = trackingQueue[reason];
        }
        trackingData.TrackItem(identifier, amount, delta, type);
    }
    /// <summary>
    /// Uses the same per-reason batches as QueueWalletInventoryEvent, so currency and item changes
    /// queued under one reason go out together in a single event.
    /// </summary>
    public static void QueueWalletCurrencyEvent(string reason, string location, CurrencyType currencyType, int amount, int delta) {
        TrackingData trackingData = null;
        if (!trackingQueue.ContainsKey(reason)) {
            trackingData = new TrackingData(location);
            trackingQueue.Add(reason, trackingData);
        } else {
            trackingData = trackingQueue[reason];
        }
        trackingData.TrackCurrency(currencyType, amount, delta);
    }

    /// <summary>
    /// Sends the batch for reason and always removes it afterwards. Each batch is therefore sent at
    /// most once, and the next change under that reason starts a fresh batch with a new location.
    /// Calling this for a reason with nothing queued only logs an error.
    /// </summary>
    public static void SendWalletEvent(string reason) {
        if (!trackingQueue.ContainsKey(reason)) {
            Debug.LogError("SendWalletEvent: No such reason exists! " + reason);
            return;
        }
        TrackingData trackingData = trackingQueue[reason];

        if (SpilEvents.LogEvents) {
            Debug.Log("[WALLET EVENT] Sending Reason = " + reason + ", Location = " + trackingData.Location);
        }

        // Batches queued under Reason_Merge produce no event, but they are still removed below.
        if (reason != Reason_Merge) {
            SpilEvents.TrackWalletInventoryEvent(reason, trackingData.Location, trackingData.TrackingCurrencies, trackingData.TrackingItems);
        }
        trackingQueue.Remove(reason);
    }

    /// <summary>
    /// Drops the batch for reason without sending it. Nothing happens if the reason has no batch.
    /// </summary>
    public static void ResetWalletQueue(string reason) {
        if (trackingQueue.ContainsKey(reason)) {
            trackingQueue.Remove(reason);
        }
    }

    /// <summary>
    /// Maps a reward source to a reason string. The location is used only for ChestRewardDoubler:
    /// for example, location "Game Results" gives the RewardAds reason followed by " - Double
    /// Rewards - Game Results".
    /// </summary>
    public static string GetRewardReasonString(RewardSource source, string location) {
        switch (source) {
            case RewardSource.FacebookConnect: return "Facebook Connect";
            case RewardSource.Video: return Reason_RewardAds;
            case RewardSource.DailyBonus: return Reason_DailyLogin;
            case RewardSource.SpinAgainPrizeWheel: return Reason_RewardAds + " - Spin Again";
            case RewardSource.PrizeWheel: return "Prize Wheel";
            case RewardSource.LevelUp: return "Level Up";
            case RewardSource.DailyChallenge: return "Daily Challenge";
            case RewardSource.IAP: return Reason_IAP;
            case RewardSource.Purchase: return Reason_ItemBought;
            case RewardSource.Achievement: return "Achievement Unlocked";
            case RewardSource.ChestRewardDoubler: return Reason_RewardAds + " - Double Rewards - " + location;
            // Chest rewards are named from RewardManager.activeRewardChestType as it is at the
            // time of the call. Chest types not listed fall back to "Chest".
            case RewardSource.Chest:
                switch (RewardManager.activeRewardChestType) {
                    case ChestType.Time: return "Chest Time";
                    case ChestType.Race: return "Chest Race";
                    case ChestType.Bronze: return "Chest Bronze";
                    case ChestType.Silver: return "Chest Silver";
                    case ChestType.Gold: return "Chest Gold";
                    default: return "Chest";
                }
        }
        // Sources with no case above get the generic "Reward".
        return "Reward";
    }

    /// <summary>
    /// Logs every pending batch, which shows reasons that were queued but never sent or reset. Each
    /// logged batch adds one to queueLogCounter and records the time. Once the counter passes
    /// maxQueueLogCount, calls return silently until queueResetDuration seconds of unscaled time
    /// have passed since the last log, and then the counter restarts. For example, with 3 batches
    /// pending on every call, the 17th call raises the counter to 51, and calls stay silent for the
    /// next 300 seconds.
    /// </summary>
    public static void LogQueues() {
        if (queueLogCounter > maxQueueLogCount) {
            if (Time.unscaledTime > queueLogTimestamp + queueResetDuration) {
                queueLogCounter = 0;
                queueLogTimestamp = 0;
            } else {
                return;
            }
        }

        if (trackingQueue.Count > 0) {
            foreach (KeyValuePair<string, TrackingData> item in trackingQueue) {
                Debug.Log("Queue exists! Reason = " + item.Key + ", Location = " + item.Value.Location);
                queueLogCounter++;
                queueLogTimestamp = Time.unscaledTime;
            }
        }
    }

    /// <summary>
    /// Rate-limit state for LogQueues. Times come from Time.unscaledTime, so changing timeScale
    /// does not stretch or shorten the silent period.
    /// </summary>
    private static float queueLogTimestamp = 0f;
    private static float queueResetDuration = 300; //5 mins
    private static int queueLogCounter = 0;
    private static int maxQueueLogCount = 50;
}
