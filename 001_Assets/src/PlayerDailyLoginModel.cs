using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

// Class made for counting the player's daily logins within the current month.
[System.Serializable]
public class PlayerDailyLoginModel
{
    // The code/model handling daily login data
    public PlayerDailyLoginData dailyLoginData = new PlayerDailyLoginData();

    // Shortcut reference to the PlayerData
    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    // Data sheet reference
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public int DailyLoginCount { get { return dailyLoginData.dailyLoginCount; } }

    /// <summary>
    /// Increments the daily login by 1 and saves locally
    /// </summary>
    public bool IncrementDailyLogin()
    {
        // See if we're allowed to add a daily login. This should only be allowed once a day.
        DateTime daily = PlayerData.CooldownTimes.GetTimeStamp("dailylogin");
        if (DateTime.Now.Date <= daily.Date)
        {
            // Cannot add another daily login because this is the same or previous date
            Debug.Log("DailyLogin: same or previous day since previous login");
            return false;
        }

        PlayerData.CooldownTimes.SetCooldown("dailylogin", DateTime.Now);

        // Reset count if month or year changed
        int currMonth = DateTime.Now.Month;
        if (dailyLoginData.dailyLoginMonth == 0 || dailyLoginData.dailyLoginMonth != currMonth || daily.Year != DateTime.Now.Year)
        {
            dailyLoginData.dailyLoginMonth = DateTime.Now.Month;
            dailyLoginData.dailyLoginCount = 0;
        }

        // Add count
        dailyLoginData.dailyLoginCount++;

        // Save
        Singleton<GameController>.Instance.SavePlayerData(false);

        return true;
    }

    public static PlayerDailyLoginModel Merge(PlayerDailyLoginModel primary, PlayerDailyLoginModel secondary)
    {
        PlayerDailyLoginModel merged = new PlayerDailyLoginModel();

        PlayerDailyLoginData primaryData = primary.dailyLoginData;
        PlayerDailyLoginData secondaryData = secondary.dailyLoginData;

        // Merge by closest login month to the current month
        int currMonth = DateTime.Now.Month;
        int primMonthDiff = Mathf.Abs(currMonth - primaryData.dailyLoginMonth);
        int secMonthDiff = Mathf.Abs(currMonth - secondaryData.dailyLoginMonth);
        if (primMonthDiff <= secMonthDiff)
        {
            merged.dailyLoginData.dailyLoginCount = primaryData.dailyLoginCount;
            merged.dailyLoginData.dailyLoginMonth = primaryData.dailyLoginMonth;
        }
        else
        {
            merged.dailyLoginData.dailyLoginCount = secondaryData.dailyLoginCount;
            merged.dailyLoginData.dailyLoginMonth = secondaryData.dailyLoginMonth;
        }

        return merged;
    }
}
