/*
 * Tracks free try-outs of characters and rides under a daily limit, and restores the player's
 * earlier selection when a try-out ends. TryOutIdentifier spends one attempt through
 * IncrementTryOutAmount, remembers the selected and tried identifiers, and records the tried one.
 * FinishCurrentTryOut later reads those fields to reselect the earlier skin. The remaining count
 * lives here, the time of the last spend is kept in the shared cooldown store, and
 * IsTryOutAvailable refills the count from the settings sheet once the date moves on.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class PlayerTryOutModel
{
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredString BeforeTryingOutIdentifier;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredString CurrentTryingOutIdentifier;
    public bool IsComingBackFromTryoutSession = false;
    /// <summary>
    /// Not serialized, so it only lasts while this model stays loaded.
    /// </summary>
    [NonSerialized]
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredString LatestTryingOutIdentifier;
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt TryoutsRemainingToday;
    /// <summary>
    /// Gets one entry per try-out, appended each time; DidTryOutId only checks whether an entry
    /// exists.
    /// </summary>
    public List<PlayerTryOutData> data = new List<PlayerTryOutData>();

    public PlayerTryOutModel()
    {

    }

    public PlayerTryOutModel(List<PlayerTryOutData> data)
    {
        this.data = data;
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

    private PlayerTryOutData GetById(string identifier)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].identifier == identifier)
            {
                return data[i];
            }
        }
        return null;
    }

    public bool DidTryOutId(string identifier)
    {
        return GetById(identifier) != null;
    }

    /// <summary>
    /// The attempt is spent before anything is recorded, so a refusal leaves all fields and the
    /// list untouched.
    /// </summary>
    public bool TryOutIdentifier(string currentSelectedIdentifier, string identifier)
    {
        bool succeedsSpendDailyLimit = IncrementTryOutAmount();
        if (!succeedsSpendDailyLimit)
        {
            return false;
        }

        BeforeTryingOutIdentifier = currentSelectedIdentifier;
        CurrentTryingOutIdentifier = identifier;

        data.Add(new PlayerTryOutData(identifier));
        return true;
    }



    public void FinishCurrentTryOut()
    {
        string currentTryingOutId = CurrentTryingOutIdentifier;
        string beforeTryingOutId = BeforeTryingOutIdentifier;

        // The tried identifier's prefix picks whether a character or a ride selection is restored;
        // any other prefix, null or empty restores nothing. The restored value is the identifier
        // chosen before the try-out, written both as its group's saved skin and as the main
        // selection.
        bool isCharacter = !string.IsNullOrEmpty(currentTryingOutId) && StringExt.StringUtil.StartsWithFast(currentTryingOutId, "CH_");
        bool isRide = !string.IsNullOrEmpty(currentTryingOutId) && StringExt.StringUtil.StartsWithFast(currentTryingOutId, "RI_");

        if (isCharacter)
        {
            DataCharacter character = DataSheet.Characters.GetCharacterById(beforeTryingOutId);
            if (character != null)
            {
                PlayerData.CharacterSkinSelections.SaveSkinSelection(character.group, character.identifier);

                PlayerData.CharacterSkinSelections.SelectSkin(character.group, character.identifier);
            }
        }
        if (isRide)
        {
            DataRide ride = DataSheet.Rides.GetRideById(beforeTryingOutId);
            if (ride != null)
            {
                PlayerData.RideSkinSelections.SaveSkinSelection(ride.group, ride.identifier);

                PlayerData.RideSkinSelections.SelectSkin(ride.group, ride.identifier);
            }
        }

        // Copied before clearing, so the last finished try-out stays readable while no try-out is
        // current.
        LatestTryingOutIdentifier = CurrentTryingOutIdentifier;

        CurrentTryingOutIdentifier = null;
    }

    /// <summary>
    /// Checks if the daily limit has been reached. Also resets the daily limit if the day has passed.
    /// </summary>
    public bool IsTryOutAvailable()
    {
        // A default timestamp means no attempt was ever recorded, so the count is filled from
        // settings first.
        DateTime timeStamp = PlayerData.CooldownTimes.GetTimeStamp("daily_tryout_attempts");

        if (timeStamp == default(DateTime))
        {
            ResetTryOutAttempts();
        }

        if (TryoutsRemainingToday <= 0)
        {
            // Only calendar dates in local time are compared; e.g. a last attempt at 23:50 and a
            // check at 00:10 the next day refills the count.
            if (DateTime.Now.Date > timeStamp.Date)
            {
                ResetTryOutAttempts();
            }
            else
            {
                Debug.Log("Tryouts: same or previous day since previous login");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Attempts to spend 1 try-out, does not actually attempt to try-out anything.
    /// </summary>
    /// <returns>True if there is an available try-out, false if none remain today.</returns>
    public bool IncrementTryOutAmount()
    {
        if (!IsTryOutAvailable())
        {
            return false;
        }

        // Each spent attempt moves the timestamp to now, so the refill waits for the date after
        // the latest attempt.
        PlayerData.CooldownTimes.SetCooldown("daily_tryout_attempts", DateTime.Now);
        TryoutsRemainingToday = TryoutsRemainingToday - 1;
        return true;
    }

    private void ResetTryOutAttempts()
    {
        // If the setting is missing or not an integer, the count keeps its current value.
        int attempts = 0;
        if (int.TryParse(DataSheet.Settings.Get("tryout_attempts_per_day"), out attempts))
        {
            TryoutsRemainingToday = attempts;
        }
    }

    /// <summary>
    /// Primary's scalar fields win outright, and secondary only adds try-out records whose
    /// identifier primary lacks. The output uses primary's list itself, so those additions also
    /// reach primary.
    /// </summary>
    public static PlayerTryOutModel Merge(PlayerTryOutModel primary, PlayerTryOutModel secondary)
    {
        PlayerTryOutModel output = new PlayerTryOutModel(primary.data);
        output.LatestTryingOutIdentifier = primary.LatestTryingOutIdentifier;
        output.CurrentTryingOutIdentifier = primary.CurrentTryingOutIdentifier;
        output.BeforeTryingOutIdentifier = primary.BeforeTryingOutIdentifier;
        output.TryoutsRemainingToday = primary.TryoutsRemainingToday;

        for (int i = 0; i < secondary.data.Count; i++)
        {
            int j = 0;
            for (; j < output.data.Count; j++)
            {
                if (output.data[j].identifier == secondary.data[i].identifier)
                {
                    break;
                }
            }
            if (j == output.data.Count)
            {
                output.data.Add(secondary.data[i]);
            }
        }

        return output;
    }
}
