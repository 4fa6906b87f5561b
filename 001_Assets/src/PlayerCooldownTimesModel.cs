/*
 * Records, for each cooldown identifier, the UTC moment it was last started as DateTime ticks, and
 * answers whether it is still running and how long remains. The duration is not stored. It comes
 * from the data sheet's cooldown table, except for the gold chest open cooldown, whose duration
 * depends on how many gold chests PlayerData.Chests reports as opened. SetCooldown writes
 * timestamps, the query methods read them, and Merge combines two lists by keeping the later start
 * for each identifier.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class PlayerCooldownTimesModel
{
    //============================================
    // Fields that should be saved
    //============================================
    public List<PlayerCooldownTime> cooldownTimes = new List<PlayerCooldownTime>();

    //============================================
    // Constructors
    //============================================
    public PlayerCooldownTimesModel()
    {
        
    }

    //============================================
    // Properties
    //============================================
    ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    //============================================
    // Private methods
    //============================================
    
    /// <summary>
    /// Get a PlayerCooldownTime instance by identifier
    /// </summary>
    PlayerCooldownTime GetById(string identifier)
    {
        // Ordinal string comparison, first match wins; null when no cooldown was ever set for the
        // identifier.
        for (int i = 0; i < cooldownTimes.Count; i++)
        {
            if (cooldownTimes[i].identifier == identifier)
            {
                return cooldownTimes[i];
            }
        }
        return null;
    }

    //============================================
    // Public methods
    //============================================
    public bool IsOnCooldown(string identifier)
    {
        PlayerCooldownTime cooldownTime = GetById(identifier);
        if (cooldownTime != null)
        {
            // The gold chest identifier takes its duration from the count of gold chests opened,
            // so that count changing can change whether an already running cooldown is over.
            TimeSpan span = identifier == "gold_chest_open_duration"
                ? DataSheet.CooldownTimes.GetGoldChestTimePerTimesOpened(PlayerData.Chests.GetNumberOfGoldChestsOpened())
                : DataSheet.CooldownTimes.GetTimeById(identifier);
            // Running while now is before start plus duration; an identifier that was never
            // started is not on cooldown.
            if (DateTime.UtcNow < new DateTime(cooldownTime.timestamp) + span)
            {
                //cooldown time not elapsed
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gold chest time goes to its own method because its duration depends on chests opened.
    /// </summary>
    public int GetTimeLeftInSecondsOnCooldown(string identifier)
    {
        if(identifier == "gold_chest_open_duration")
        {
            return GetTimeLeftOnCooldownForGoldChest();
        }
        PlayerCooldownTime cooldownTime = GetById(identifier);
        if (cooldownTime != null)
        {
            TimeSpan span = DataSheet.CooldownTimes.GetTimeById(identifier);
            DateTime expireTime = new DateTime(cooldownTime.timestamp) + span;
            // Seconds until expiry, truncated toward zero and negative after expiry: started 100
            // seconds ago, a 300 second duration gives 200 and a 60 second duration gives -40.
            return (int)(expireTime - DateTime.UtcNow).TotalSeconds;
        }
        return 0;
    }

    public int GetTimeLeftOnCooldownForGoldChest()
    {
        PlayerCooldownTime cooldownTime = GetById("gold_chest_open_duration");
        if (cooldownTime != null)
        {
            TimeSpan span = DataSheet.CooldownTimes.GetGoldChestTimePerTimesOpened(PlayerData.Chests.GetNumberOfGoldChestsOpened());
            DateTime expireTime = new DateTime(cooldownTime.timestamp) + span;
            return (int)(expireTime - DateTime.UtcNow).TotalSeconds;
        }
        return 0;
    }

    public DateTime GetTimeStamp(string identifier)
    {
        PlayerCooldownTime cooldownTime = GetById(identifier);
        if (cooldownTime != null)
        {
            return new DateTime(cooldownTime.timestamp);
        }
        // Unknown identifiers give default(DateTime), the zero-tick value.
        return new DateTime();
    }

    public void SetCooldownUtcNow(string identifier)
    {
        SetCooldown(identifier, DateTime.UtcNow);
    }

    /// <summary>
    /// Updates the existing entry in place or appends a new one, so each identifier keeps at most
    /// one entry through this method.
    /// </summary>
    public void SetCooldown(string identifier, DateTime timestamp)
    {
        bool foundMatch = false;

        PlayerCooldownTime cooldownTime = GetById(identifier);
        if (cooldownTime != null)
        {
            cooldownTime.timestamp = timestamp.Ticks;
            foundMatch = true;
        }

        if (!foundMatch)
        {
            cooldownTimes.Add(new PlayerCooldownTime { identifier = identifier, timestamp = timestamp.Ticks });
        }
    }

    public static PlayerCooldownTimesModel Merge(PlayerCooldownTimesModel primary, PlayerCooldownTimesModel secondary)
    {

        PlayerCooldownTimesModel result = new PlayerCooldownTimesModel();
        // A new list holding the same entry objects as primary, so replacing slots below does not
        // alter primary's list.
        result.cooldownTimes = new List<PlayerCooldownTime>(primary.cooldownTimes);

        for (int i = 0; i < secondary.cooldownTimes.Count; i++)
        {
            bool foundMatch = false;
            int j;
            for (j = 0; j < result.cooldownTimes.Count; j++)
            {
                if (secondary.cooldownTimes[i].identifier == result.cooldownTimes[j].identifier)
                {
                    foundMatch = true;
                    break;
                }
            }

            if (foundMatch)
            {
                //Modify
                long localDate = result.cooldownTimes[j].timestamp;
                long serverDate = secondary.cooldownTimes[i].timestamp;

                // Keeps whichever start is later: local ticks 1000 and server ticks 1500 take the
                // server entry object, and equal ticks keep the local one. Secondary entries with
                // no match are appended.
                if (serverDate > localDate)
                {
                    result.cooldownTimes[j] = secondary.cooldownTimes[i];
                }
            }
            else
            {
                //add to result list
                result.cooldownTimes.Add(secondary.cooldownTimes[i]);
            }
        }
        return result;
    }
}
