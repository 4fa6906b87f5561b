using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

// Class made for basic operating the player's experience.
// In a distributed system, player experience is handled by server, but it's better to use same modular methods.
[System.Serializable]
public class PlayerExperienceModel
{
    // The code/model handling player experience
    public PlayerExperience data = new PlayerExperience();

    [NonSerialized] public int previousExperience = 0;
    public int PreviousLevel = 1; // Used for on level up "reward tiers"

    // Data sheet reference
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public delegate void OnUserLevelUpdateHandler(int maxTickets, int playerLevel, float nextLevelProgress);

    /// <summary>
    /// Triggered when the user's XP is added
    /// </summary>
    public static event OnUserLevelUpdateHandler onUserLevelDataUpdated;

    /// <summary>
    /// Gets the current player level. Relies on experience.
    /// </summary>
    public int PlayerLevel
    {
        get
        {
            // Retrieve from database
            var userLevelData = DataSheet.UserLevels.GetUserLevelByXP(data.experience);
            return userLevelData.level;
        }
    }
    public int PreviousXPPlayerLevel
    {
        get
        {
            // Retrieve from database
            var userLevelData = DataSheet.UserLevels.GetUserLevelByXP(previousExperience);
            return userLevelData.level;
        }
    }

    /// <summary>
    /// Gets the player's max tickets from their level
    /// </summary>
    public int PlayerMaxTickets
    {
        get
        {
            // Retrieve from database
            var userLevelData = DataSheet.UserLevels.GetUserLevelByXP(data.experience);
            return (int) userLevelData.maxTickets;
        }
    }

    /// <summary>
    /// Gets the amount of progress needed until the next progress
    /// </summary>
    public float NextLevelProgress { get { return DataSheet.UserLevels.GetNextLevelProgressByXP(data.experience); } }
    public float PreviousXPLevelProgress { get { return DataSheet.UserLevels.GetNextLevelProgressByXP(previousExperience); } }

    /// <summary>
    /// Adds experience from a battle, increases level also if requirement is met
    /// </summary>
    /// <param name="xp"></param>
    /// <param name="checkLevelUp"></param>
    /// <param name="updateVisually"></param>
    public void AddExperience(int xp, bool checkLevelUp = true, bool updateVisually = true)
    {
        previousExperience = data.experience;

        // Already at max level, don't bother to add and show it
        if (PlayerLevel >= DataSheet.UserLevels.MaximumLevel) return;

		if (!checkLevelUp) 
        {
			data.experience += xp;
			return;
		}

        var old = PlayerLevel;
        data.experience += xp;

        if (data.experience > DataSheet.UserLevels.MaximumLevelXP)
            data.experience = DataSheet.UserLevels.MaximumLevelXP;
        PreviousLevel = old;
        if (PlayerLevel > old)
            OnPlayerLevelUp();

        // Trigger event to listeners so they can update UIs
        if (updateVisually && onUserLevelDataUpdated != null)
            onUserLevelDataUpdated.Invoke(PlayerMaxTickets, PlayerLevel, NextLevelProgress);
    }

    public void OnPlayerLevelUp()
    {
        previousExperience = data.experience;

        bool isAtMainScene = TSSceneManager.IsActiveScene("MainMenu");
        string location = isAtMainScene ? "Menu" : "Ingame";

        SpilEvents.TrackPlayerLevelUpEvent(PlayerLevel);
        SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.LevelUp, location);
    }

    public bool CheckLevelUpManually(bool forceCheck = true)
    {
        if(!forceCheck && previousExperience == 0)
            return false;

        var old = DataSheet.UserLevels.GetUserLevelByXP(previousExperience).level;
        var current = PlayerLevel;
        if (current > old)
        {
            PreviousLevel = old;
            OnPlayerLevelUp();
            return true;
        }
        return false;
    }

    public void RaiseUpdateUserLevelEventManually()
    {
        if(onUserLevelDataUpdated != null)
            onUserLevelDataUpdated.Invoke(PlayerMaxTickets, PlayerLevel, NextLevelProgress);
    }

    public static PlayerExperienceModel Merge(PlayerExperienceModel primary, PlayerExperienceModel secondary)
    {
        PlayerExperienceModel merged = new PlayerExperienceModel();

        if (primary.data.experience >= secondary.data.experience)
        {
            merged.data.experience = primary.data.experience;
            merged.PreviousLevel = primary.PreviousLevel;
        }
        else
        {
            merged.data.experience = secondary.data.experience;
            merged.PreviousLevel = secondary.PreviousLevel;
        }

        if (merged.PlayerLevel >= GameController.DataSheet.UserLevels.MaximumLevel)
            merged.data.experience = GameController.DataSheet.UserLevels.MaximumLevelXP;

        merged.previousExperience = primary.previousExperience;

        // Trigger event to listeners so they can update UIs
        if (onUserLevelDataUpdated != null)
            onUserLevelDataUpdated.Invoke(merged.PlayerMaxTickets, merged.PlayerLevel, merged.NextLevelProgress);

        return merged;
    }
}
