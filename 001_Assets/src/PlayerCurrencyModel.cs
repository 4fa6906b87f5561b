using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UR.Data.Player;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// Class made for basic operating gold/diamonds for the player.
// In a distributed system, player currency is handled by server, but it's better to use same modular methods.
[Serializable]
public class PlayerCurrencyModel
{
    // The code/model handling currency data
    public PlayerCurrencyData currencyData = new PlayerCurrencyData();

    // Data sheet reference
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public delegate void OnUserCurrencyUpdateHandler(int playerGold, int playerDiamonds, int playerTickets);

    /// <summary>
    /// Called when the user gold count changes
    /// </summary>
    public static event OnUserCurrencyUpdateHandler onUserCurrencyDataUpdated;

    /// <summary>
    /// Checks if the cost is possible to afford with the player's gold
    /// </summary>
    /// <param name="goldCost">The gold cost</param>
    /// <returns>True if gold cost is possible</returns>
    public ObscuredBool HasEnoughGoldForValue(int goldCost)
    {
        return (ObscuredBool)((int)currencyData.goldAmount - goldCost >= 0);
    }

    /// <summary>
    /// Checks if the cost is possible to afford with the player's diamonds
    /// </summary>
    /// <param name="diamondCost"></param>
    /// <returns>True if diamond cost is possible</returns>
    public ObscuredBool HasEnoughDiamondsForValue(int diamondCost)
    {
        return (ObscuredBool)((int)currencyData.diamondAmount - diamondCost >= 0);
    }

    /// <summary>
    /// Checks if the cost is possible to afford with the player's tickets
    /// </summary>
    /// <param name="ticketcost"></param>
    /// <returns>True if ticket cost is possible</returns>
    public ObscuredBool HasEnoughTicketsForValue(int ticketcost)
    {
        return (ObscuredBool)((int)currencyData.ticketAmount - ticketcost >= 0);
    }

    /// <summary>
    /// Adds to the user's gold
    /// </summary>
    /// <param name="delta">The amount to add/subtract</param>
    /// <param name="reason">The currency change's reason</param>
    /// <param name="location">What generated the currency change</param>
    /// <param name="trackDifference">Track how much this change deviates from the server state (with respect to latest backup)</param>
    /// <param name="saveAutomatically">Whether to save and raise the change event</param>
    /// <returns>True on success</returns>
    public ObscuredBool AddGold(int delta, string reason, string location, bool trackDifference = true, bool saveAutomatically = true)
    {
        int currGold = (int)currencyData.goldAmount;

        // Ensure they can afford the gold
        if (!HasEnoughGoldForValue(-delta)) return (ObscuredBool)false;

        // Work out the new gold total
        int totalGold = Mathf.Clamp(currGold + delta, 0, int.MaxValue);

        // Track what difference was added
        if (trackDifference)
        {
            int gainDiff = totalGold - currGold;
            currencyData.diffGoldSinceUpdate += gainDiff;
        }

        // Assign
        currencyData.goldAmount = (ObscuredInt)totalGold;

        // Track wallet currency change
        SpilWalletUtil.QueueWalletCurrencyEvent(reason, location, SpilWalletUtil.CurrencyType.Gold, totalGold, delta);

        // Save and trigger events
        if (saveAutomatically) OnCurrencyChanged(true);
        else currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;

        return (ObscuredBool) true;
    }

    /// <summary>
    /// Adds to the user's diamond
    /// </summary>
    /// <param name="delta">The amount to add/subtract</param>
    /// <param name="reason">The currency change's reason</param>
    /// <param name="location">What generated the currency change</param>
    /// <param name="trackDifference">Track how much this change deviates from the server state (with respect to latest backup)</param>
    /// <param name="saveAutomatically">Whether to save and raise the change event</param>
    /// <returns>True on success</returns>
    public bool AddDiamonds(int delta, string reason, string location, bool trackDifference = true, bool saveAutomatically = true)
    {
        int currCash = (int)currencyData.diamondAmount;

        // Ensure they can afford the diamonds
        if (!HasEnoughDiamondsForValue(-delta)) return false;

        // Work out the new diamond total
        int totalCash = Mathf.Clamp(currCash + delta, 0, int.MaxValue);

        // Track what difference was added
        if (trackDifference)
        {
            int gainDiff = totalCash - currCash;
            currencyData.diffDiamondsSinceUpdate += gainDiff;
        }

        // Assign
        currencyData.diamondAmount = (ObscuredInt)totalCash;

        // Track wallet currency change
        SpilWalletUtil.QueueWalletCurrencyEvent(reason, location, SpilWalletUtil.CurrencyType.Diamond, totalCash, delta);

        // Save and trigger events once the save has completed
        if (saveAutomatically) OnCurrencyChanged(true, true);
        else currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;

        return true;
    }

    /// <summary>
    /// Adds to the user's tickets
    /// </summary>
    /// <param name="delta">The amount to add/subtract</param>
    /// <param name="reason">The currency change's reason</param>
    /// <param name="location">What generated the currency change</param>
    /// <param name="trackDifference">Track how much this change deviates from the server state (with respect to latest backup)</param>
    /// <param name="saveAutomatically">Whether to save and raise the change event</param>
    /// <returns>True on success</returns>
    public bool AddTickets(int delta, string reason, string location, bool trackDifference = true, bool saveAutomatically = true)
    {
        int currTickets = (int)currencyData.ticketAmount;

        // Ensure they can afford the tickets
        if (!HasEnoughTicketsForValue(-delta)) return false;

        // Work out the new ticket total
        int maxTickets = GameController.PlayerData.Experience.PlayerMaxTickets;
        int totalTickets = Mathf.Clamp(currTickets + delta, 0, maxTickets);
        if (trackDifference)
        {
            int gainDiff = totalTickets - currTickets;
            currencyData.diffTicketsSinceUpdate += gainDiff;
        }

        // Assign
        currencyData.ticketAmount = (ObscuredInt)totalTickets;

        SpilWalletUtil.QueueWalletCurrencyEvent(reason, location, SpilWalletUtil.CurrencyType.Ticket, totalTickets, delta);
        if(saveAutomatically) OnCurrencyChanged(false);
        else currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;

        return true;
    }

    private void OnCurrencyChanged(bool saveOnline, bool waitForSave = false)
    {
        // Record last save
        currencyData.latestUpdateTimeUTC = DateTime.UtcNow.Ticks;

        // Save player data
        if (!waitForSave)
        {
            Singleton<GameController>.Instance.SavePlayerData(saveOnline);

            // Trigger event
            if (onUserCurrencyDataUpdated != null)
                onUserCurrencyDataUpdated.Invoke(currencyData.goldAmount, currencyData.diamondAmount, currencyData.ticketAmount);
        }
        else
        {
            Singleton<GameController>.Instance.SavePlayerData(saveOnline, delegate(bool success)
            {
                // Trigger event
                if (onUserCurrencyDataUpdated != null)
                    onUserCurrencyDataUpdated.Invoke(currencyData.goldAmount, currencyData.diamondAmount, currencyData.ticketAmount);
            });
        }
    }

    /// <summary>
    /// Manually raise the user currency change as there are instances where this does not happen e.g. loading the player data
    /// </summary>
    public void RaiseUpdateCurrencyEventManually()
    {
        if (onUserCurrencyDataUpdated != null)
            onUserCurrencyDataUpdated.Invoke(currencyData.goldAmount, currencyData.diamondAmount, currencyData.ticketAmount);
    }

    public static PlayerCurrencyModel Merge(PlayerCurrencyModel primary, PlayerCurrencyModel secondary)
    {
        PlayerCurrencyModel merged = new PlayerCurrencyModel();

        string mString = "Merging currency. \n";
        mString += "Tickets = " + secondary.currencyData.ticketAmount + " + " + primary.currencyData.diffTicketsSinceUpdate + "\n";
        mString += "Gold = " + secondary.currencyData.goldAmount + " + " + primary.currencyData.diffGoldSinceUpdate + "\n";
        mString += "Diamonds = " + secondary.currencyData.diamondAmount + " + " + primary.currencyData.diffDiamondsSinceUpdate + "\n";
        Debug.Log(mString);
        

        // Gold
        int goldTotal = Mathf.Max(0, secondary.currencyData.goldAmount + primary.currencyData.diffGoldSinceUpdate);
        // Diamonds
        int diamondsTotal = Mathf.Max(0, secondary.currencyData.diamondAmount + primary.currencyData.diffDiamondsSinceUpdate);
        // Tickets
        int ticketsTotal = Mathf.Max(0, secondary.currencyData.ticketAmount + primary.currencyData.diffTicketsSinceUpdate);

        // Assign
        merged.currencyData.goldAmount = goldTotal;
        merged.currencyData.diamondAmount = diamondsTotal;
        merged.currencyData.ticketAmount = ticketsTotal;

        int goldDiff = goldTotal - primary.currencyData.goldAmount;
        int diamondsDiff = diamondsTotal - primary.currencyData.diamondAmount;
        int ticketsDiff = ticketsTotal - primary.currencyData.ticketAmount;
        // Queue analytics event
        SpilWalletUtil.QueueWalletCurrencyEvent("Client-Server Merge", "Merge", SpilWalletUtil.CurrencyType.Gold, goldTotal, goldDiff);
        SpilWalletUtil.QueueWalletCurrencyEvent("Client-Server Merge", "Merge", SpilWalletUtil.CurrencyType.Diamond, diamondsTotal, diamondsDiff);
        SpilWalletUtil.QueueWalletCurrencyEvent("Client-Server Merge", "Merge", SpilWalletUtil.CurrencyType.Ticket, ticketsTotal, ticketsDiff);

        // Trigger currency events
        if (onUserCurrencyDataUpdated != null)
            onUserCurrencyDataUpdated.Invoke(merged.currencyData.goldAmount, merged.currencyData.diamondAmount, merged.currencyData.ticketAmount);

        return merged;
    }
}
