/*
 * Keeps the list of rides the player owns, each with stat upgrade counters, and turns gold or
 * diamond spending into ride and stat unlocks. A purchase first deducts currency through the
 * shared currency store and then changes this list, which queues a wallet inventory event. The
 * queued events for the purchase reason are sent on success or reset on failure. Lookups go
 * through GetRideById, which may itself add a ride won in a bought pack, so a read can grow the
 * list. Merge joins two copies, keeping the higher of each stat counter and adding rides only one
 * copy has.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerRideUnlockModel
{
    /// <summary>
    /// One entry per owned ride, and lookups return the first entry whose identifier matches. The
    /// stat counters hold upgrades bought on top of the sheet's starting values.
    /// </summary>
    public List<PlayerRideUnlock> playerRideUnlocks = new List<PlayerRideUnlock>();

    /// <summary>
    /// Merge keeps each of these pack flags set if either copy has it set.
    /// </summary>
    [System.Obsolete("Since version 0.85.0, PlayerPackDataModel is used to save pack purchases. This variable only exists for users that upgrade from those versions!")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool iapAllRidePack = false;

    [System.Obsolete("Since version 0.85.0, PlayerPackDataModel is used to save pack purchases. This variable only exists for users that upgrade from those versions!")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool iapRidePackOne = false;

    [System.Obsolete("Since version 0.85.0, PlayerPackDataModel is used to save pack purchases. This variable only exists for users that upgrade from those versions!")]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool iapRidePackTwo = false;

    public PlayerRideUnlockModel()
    {

    }

    /// <summary>
    /// Keeps the given list itself rather than a copy, so later unlocks on this model also change
    /// the caller's list.
    /// </summary>
    public PlayerRideUnlockModel(List<PlayerRideUnlock> data)
    {
        playerRideUnlocks = data;
    }

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    /// <summary>
    /// Gives null for a null or empty list instead of throwing.
    /// </summary>
    public PlayerRideUnlock First
    {
        get
        {
            if (playerRideUnlocks == null || playerRideUnlocks.Count == 0)
            {
                return null;
            }
            return playerRideUnlocks[0];
        }
    }

    /// <summary>
    /// Searches owned rides first. If none match but the pack store reports the ride as another
    /// prize in a bought pack, it adds the entry without spending or queuing a wallet event, then
    /// searches again and finds the appended entry. Returns null when neither applies, which
    /// callers treat as not owned.
    /// </summary>
    public PlayerRideUnlock GetRideById(string identifier)
    {
        for (int i = 0; i < playerRideUnlocks.Count; i++)
        {
            if (playerRideUnlocks[i].identifier.Equals(identifier))
            {
                return playerRideUnlocks[i];
            }
        }

        if (PlayerData.Packs.DidBuyOtherPrizeInPack(identifier))
        {
            DataRide data_ride = DataSheet.Rides.GetRideById(identifier);
            UnlockRideInternal(identifier, data_ride.group);

            for (int i = 0; i < playerRideUnlocks.Count; i++)
            {
                if (playerRideUnlocks[i].identifier.Equals(identifier))
                {
                    return playerRideUnlocks[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a new list, so callers can change it without touching the saved entries; it is empty
    /// when no ride has that group.
    /// </summary>
    public List<PlayerRideUnlock> GetRidesByGroup(int group)
    {
        List<PlayerRideUnlock> output = new List<PlayerRideUnlock>();
        for (int i = 0; i < playerRideUnlocks.Count; i++)
        {
            if (playerRideUnlocks[i].group == group)
            {
                output.Add(playerRideUnlocks[i]);
            }
        }
        return output;
    }

    /// <summary>
    /// Owning the ride already returns true with nothing spent, and a ride missing from the sheet
    /// returns false with nothing spent. Otherwise the cost is passed
    /// negated to AddGold or AddDiamonds, and only if that reports the spend does UnlockRide run;
    /// its result chooses between sending and resetting the wallet queue for this reason.
    /// </summary>
    public bool PurchaseRideCustomAmount(string identifier, int cost, bool buyWithGold, string reason, string location)
    {
        PlayerRideUnlock playerRideUnlock = GetRideById(identifier);
        if (playerRideUnlock == null)
        {
            DataRide dataRide = GameController.DataSheet.Rides.GetRideById(identifier);
            if (dataRide == null)
            {
                return false;
            }
            bool didSpend = false;
            if (buyWithGold)
            {
                didSpend = GameController.PlayerData.Currencies.AddGold(-cost, reason, location, true, true);
            }
            else
            {
                didSpend = GameController.PlayerData.Currencies.AddDiamonds(-cost, reason, location, true, true);
            }

            if (didSpend)
            {
                // UnlockRide queues an inventory event under the same reason before the queue for
                // that reason is sent or reset below.
                bool didSucceed = UnlockRide(identifier, dataRide.group, reason, location);
                if (didSucceed)
                {
                    SpilWalletUtil.SendWalletEvent(reason);
                }
                else
                {
                    SpilWalletUtil.ResetWalletQueue(reason);
                }
                return didSucceed;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Picks the sheet price for the chosen currency, e.g. goldCost when buyWithGold is true. A
    /// ride missing from the sheet returns true without spending or unlocking anything.
    /// </summary>
    public bool PurchaseRide(string identifier, bool buyWithGold, string reason, string location)
    {
        DataRide dataRide = GameController.DataSheet.Rides.GetRideById(identifier);
        if (dataRide != null)
        {
            if (buyWithGold)
            {
                return PurchaseRideCustomAmount(identifier, dataRide.goldCost, buyWithGold, reason, location);
            }
            else
            {
                return PurchaseRideCustomAmount(identifier, dataRide.diamondCost, buyWithGold, reason, location);
            }
        }
        return true;
    }

    /// <summary>
    /// This unlocks a ride without spending currency. Used when buying a new currency and the unlock is being given for free.
    /// </summary>
    public bool UnlockRide(string identifier, int group, string reason, string location)
    {
        // GetRideById may add the ride from a pack prize by itself. Either way the inventory event
        // is queued and true is returned, even when the ride was already owned.
        PlayerRideUnlock playerRideUnlock = GetRideById(identifier);
        if (playerRideUnlock == null)
        {
            playerRideUnlock = UnlockRideInternal(identifier, group);
        }

        //Add temp wallet event - may be many, and not tied to server response.
        SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

        return true;
    }

    /// <summary>
    /// Appends without checking for an existing entry, so callers look the ride up first.
    /// </summary>
    private PlayerRideUnlock UnlockRideInternal(string identifier, int group)
    {
        PlayerRideUnlock playerRideUnlock = new PlayerRideUnlock(identifier, group);
        playerRideUnlocks.Add(playerRideUnlock);
        return playerRideUnlock;
    }

    /// <summary>
    /// This unlocks all rides currently present in the data sheet for "free".
    /// </summary>
    public void UnlockAllRides(string reason, string location)
    {
        // Goes through UnlockRide for each ride, so owned rides gain no second entry, but every
        // ride still queues a wallet event.
        var rides = GameController.DataSheet.Rides.AvailableRides;
        for (int a = 0; a < rides.Count; a++)
        {
            GameController.PlayerData.RideUnlocks.UnlockRide(rides[a].identifier, rides[a].group, reason, location);
        }
    }

    /// <summary>
    /// Level is the sheet's starting value plus the upgrade counter; e.g. startingStatTwo 3 and
    /// statTwoUpgradeCounter 2 give 5 for statNumber 2. An unowned ride reports its starting value,
    /// and a ride missing from the sheet gives 0.
    /// </summary>
    public int GetCurrentStatLevel(string identifier, int statNumber)
    {
        DataRide controller_data = DataSheet.Rides.GetRideById(identifier);
        if (controller_data == null)
        {
            return 0;
        }

        PlayerRideUnlock unlock = GetRideById(identifier);

        if (unlock == null)
        {
            if (statNumber == 1)
            {
                return controller_data.startingStatOne;
            }
            else if (statNumber == 2)
            {
                return controller_data.startingStatTwo;
            }
            else if (statNumber == 3)
            {
                return controller_data.startingStatThree;
            }
        }

        if (statNumber == 1)
        {
            return controller_data.startingStatOne + unlock.statOneUpgradeCounter;
        }
        else if (statNumber == 2)
        {
            return controller_data.startingStatTwo + unlock.statTwoUpgradeCounter;
        }
        else if (statNumber == 3)
        {
            return controller_data.startingStatThree + unlock.statThreeUpgradeCounter;
        }

        // Any stat number outside 1 to 3 ends here, owned or not, and gives 0.
        UnityEngine.Debug.LogError("Unable to get stat level for number " + statNumber);

        return 0;
    }

    /// <summary>
    /// Requires the ride to be owned and present in the sheet. The price is looked up for the level
    /// after the current one; e.g. starting level 2 with counter 1 is level 3, so the cost for
    /// level 4 is charged and the counter becomes 2.
    /// </summary>
    public bool PurchaseStatWithGold(string identifier, int statNumber, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);

        if (unlock == null)
        {
            return false;
        }

        DataRide data = DataSheet.Rides.GetRideById(identifier);

        if (data == null)
        {
            return false;
        }

        int goal_upgrade_level = PlayerData.RideUnlocks.GetCurrentStatLevel(identifier, statNumber) + 1;
        int gold_stat_cost = GameController.DataSheet.StatUpgrades.GetGoldCostForUpgrade(goal_upgrade_level);

        // A cost of int.MaxValue from the upgrade table is turned into 0, so that upgrade is
        // charged nothing and still goes through.
        if (gold_stat_cost == int.MaxValue)
        {
            gold_stat_cost = 0;
        }

        // The new counter is one above the stored one; a stat number outside 1 to 3 leaves it at
        // 1.
        int goal_upgrade_counter = 1;

        if (statNumber == 1)
        {
            goal_upgrade_counter += unlock.statOneUpgradeCounter;
        }
        if (statNumber == 2)
        {
            goal_upgrade_counter += unlock.statTwoUpgradeCounter;
        }
        if (statNumber == 3)
        {
            goal_upgrade_counter += unlock.statThreeUpgradeCounter;
        }
        // Spending comes before the counter change. UnlockStatTo's result then decides whether the
        // wallet queue for the reason is sent or reset, as in a ride purchase.
        bool didSpend = PlayerData.Currencies.AddGold(-gold_stat_cost, reason, location, true, true);
        if (didSpend)
        {
            bool didSucceed = UnlockStatTo(identifier, statNumber, goal_upgrade_counter, reason, location);
            if (didSucceed)
            {
                SpilWalletUtil.SendWalletEvent(reason);
            }
            else
            {
                SpilWalletUtil.ResetWalletQueue(reason);
            }
            return didSucceed;

        }
        return false;
    }

    /// <summary>
    /// Same steps as the gold upgrade, priced from the diamond column of the upgrade table and paid
    /// with AddDiamonds.
    /// </summary>
    public bool PurchaseStatWithDiamond(string identifier, int statNumber, string reason, string location)
    {
        PlayerRideUnlock unlock = GetRideById(identifier);
        if (unlock == null)
        {
            return false;
        }

        DataRide data = DataSheet.Rides.GetRideById(identifier);

        if (data == null)
        {
            return false;
        }

        int goal_upgrade_level = PlayerData.RideUnlocks.GetCurrentStatLevel(identifier, statNumber) + 1;
        int gold_stat_cost = GameController.DataSheet.StatUpgrades.GetDiamondCostForUpgrade(goal_upgrade_level);
        if (gold_stat_cost == int.MaxValue)
        {
            gold_stat_cost = 0;
        }
        int goal_upgrade_counter = 1;

        if (statNumber == 1)
        {
            goal_upgrade_counter += unlock.statOneUpgradeCounter;
        }
        if (statNumber == 2)
        {
            goal_upgrade_counter += unlock.statTwoUpgradeCounter;
        }
        if (statNumber == 3)
        {
            goal_upgrade_counter += unlock.statThreeUpgradeCounter;
        }

        bool didSpend = PlayerData.Currencies.AddDiamonds(-gold_stat_cost, reason, location, true, true);
        if (didSpend)
        {
            bool didSucceed = UnlockStatTo(identifier, statNumber, goal_upgrade_counter, reason, location);
            if (didSucceed)
            {
                SpilWalletUtil.SendWalletEvent(reason);
            }
            else
            {
                SpilWalletUtil.ResetWalletQueue(reason);
            }
            return didSucceed;
        }

        return false;
    }

    /// <summary>
    /// Call the appropriate spend functions before calling this method, this only increments the stats.
    /// </summary>
    public bool UnlockStatTo(string identifier, int statNumber, int statValue, string reason, string location)
    {
        // Sets the counter to statValue outright rather than adding to it, so a lower value lowers
        // the upgrade. An unowned ride returns false with nothing queued, while any other stat
        // number still queues an event and returns true.
        PlayerRideUnlock unlock = GetRideById(identifier);
        if (unlock == null)
        {
            return false;
        }

        if (statNumber == 1)
        {
            unlock.statOneUpgradeCounter = statValue;
        }
        if (statNumber == 2)
        {
            unlock.statTwoUpgradeCounter = statValue;
        }
        if (statNumber == 3)
        {
            unlock.statThreeUpgradeCounter = statValue;
        }

        //Add temp wallet event - may be many, and not tied to server response.
        SpilWalletUtil.QueueWalletInventoryEvent(reason, location, identifier, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

        return true;
    }

    /// <summary>
    /// Starts from primary's own list, so entries added here also appear in primary. Rides match on
    /// both group and identifier. A match keeps the higher of each stat counter, e.g. counters 2
    /// and 4 give 4. A ride that only secondary has is appended and queued as a merge wallet event.
    /// </summary>
    public static PlayerRideUnlockModel Merge(PlayerRideUnlockModel primary, PlayerRideUnlockModel secondary)
    {
        PlayerRideUnlockModel output = new PlayerRideUnlockModel(primary.playerRideUnlocks);
        output.iapRidePackOne = primary.iapRidePackOne || secondary.iapRidePackOne;
        output.iapRidePackTwo = primary.iapRidePackTwo || secondary.iapRidePackTwo;
        output.iapAllRidePack = primary.iapAllRidePack || secondary.iapAllRidePack;

        for (int i = 0; i < secondary.playerRideUnlocks.Count; i++)
        {
            int j = 0;
            for (; j < output.playerRideUnlocks.Count; j++)
            {
                if (output.playerRideUnlocks[j].group == secondary.playerRideUnlocks[i].group && output.playerRideUnlocks[j].identifier == secondary.playerRideUnlocks[i].identifier)
                {
                    break;
                }
            }
            if (j != output.playerRideUnlocks.Count)
            {
                var primaryItem = output.playerRideUnlocks[j];
                var secondaryItem = secondary.playerRideUnlocks[i];
                primaryItem.statOneUpgradeCounter = UnityEngine.Mathf.Max(primaryItem.statOneUpgradeCounter, secondaryItem.statOneUpgradeCounter);
                primaryItem.statTwoUpgradeCounter = UnityEngine.Mathf.Max(primaryItem.statTwoUpgradeCounter, secondaryItem.statTwoUpgradeCounter);
                primaryItem.statThreeUpgradeCounter = UnityEngine.Mathf.Max(primaryItem.statThreeUpgradeCounter, secondaryItem.statThreeUpgradeCounter);
            }
            else
            {
                output.playerRideUnlocks.Add(secondary.playerRideUnlocks[i]);

                string merge_item_id = secondary.playerRideUnlocks[i].identifier; // Convert to normal string for wallet

                //Add temp wallet event - this is based on the queue wallet event, and really shouldn't be more than 1 ever really.
                // Not being sure if it's best in terms of currency accuracy though.
                SpilWalletUtil.QueueWalletInventoryEvent("Client-Server Merge", "Merge", merge_item_id, 1, 1, SpilWalletUtil.TrackingItemType.Permanent);

            }
        }

        return output;
    }
}
