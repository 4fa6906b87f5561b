/*
 * Holds the player's saved achievement progress plus two race totals and a new-completion flag,
 * and lets callers look up, update and merge them. Entries are keyed by integer id, and progress
 * of 100 or more counts as complete. Merge combines two saved copies by keeping the larger of each
 * number. GiveAchievementReward passes an achievement's configured reward to the reward manager.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

[Serializable]
public class PlayerAchievementModel
{
    public bool completedNewAchievement = false;

    public List<PlayerAchievement> data = new List<PlayerAchievement>();

	public ObscuredDouble goldEarnedInRaces = 0;
	public ObscuredDouble destructablesKilledInRaces = 0;

    public PlayerAchievementModel() {}
    
    public PlayerAchievementModel(List<PlayerAchievement> data) 
    {
        this.data = data;
    }

    /// <summary>
    /// Linear search that returns the first entry with the id, or null when there is none.
    /// </summary>
    public PlayerAchievement GetById(int identifier)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if ((int)data[i].identifier == identifier)
            {
                return data[i];
            }
        }

        return null;
    }

    public bool DidCompleteAchievement(int identifier)
    {
        PlayerAchievement achievement = GetById(identifier);
        if (achievement == null)
        {
            return false;
        }

        // Example: progress 100 or 120 counts as complete, 99.5 does not.
        return (double)achievement.progress >= 100;
    }

    public void SetAchievementProgress(int identifier, ObscuredDouble progress)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if ((int)data[i].identifier == identifier)
            {
                data[i].progress = progress;
                return;
            }
        }

        // An unknown id is appended, so GetById finds it after this call.
        data.Add(new PlayerAchievement(identifier, progress));
    }

    public static PlayerAchievementModel Merge(PlayerAchievementModel primary, PlayerAchievementModel secondary)
    {
        // The merged model shares primary's list object, so entries raised or added below also
        // change primary's data and the PlayerAchievement objects inside it.
        PlayerAchievementModel merged = new PlayerAchievementModel(primary.data);
        // Each race total keeps the larger of the two values.
        if ((double)secondary.goldEarnedInRaces > (double)merged.goldEarnedInRaces)
        {
            merged.goldEarnedInRaces = secondary.goldEarnedInRaces;
        }
        if ((double)secondary.destructablesKilledInRaces > (double)merged.destructablesKilledInRaces)
        {
            merged.destructablesKilledInRaces = secondary.destructablesKilledInRaces;
        }
        merged.completedNewAchievement = primary.completedNewAchievement || secondary.completedNewAchievement;

        // For each secondary entry, a matching id keeps the higher progress, and ids found only in
        // secondary are added as the same objects. Example: primary {1: 40} and secondary {1: 70,
        // 2: 10} give {1: 70, 2: 10}.
        for (int i = 0; i < secondary.data.Count; i++)
        {
            int j = 0;
            for (; j < merged.data.Count; j++)
            {
                if ((int)merged.data[j].identifier == (int)secondary.data[i].identifier)
                {
                    break;
                }
            }

            if (j < merged.data.Count)
            {
                PlayerAchievement primaryData = merged.data[j];
                PlayerAchievement secondaryData = secondary.data[i];

                if ((double)secondaryData.progress > (double)primaryData.progress)
                {
                    primaryData.progress = secondaryData.progress;
                }
            }
            else
            {
                merged.data.Add(secondary.data[i]);
            }
        }

        return merged;
    }

    public void GiveAchievementReward(int id)
    {
        // The scene sets the context name passed to Reward: "Menu" in the MainMenu scene and
        // "Ingame" anywhere else.
        bool isMainMenu = TSSceneManager.IsActiveScene("MainMenu");
        string name = !isMainMenu ? "Ingame" : "Menu";

        if (GameController.DataSheet != null)
        {
            DataAchievement achievementData = GameController.DataSheet.Achievements.GetById(id);

            // A milestone event is sent and the reward granted only when the data sheet has this
            // id and a reward manager exists; otherwise an error is logged and nothing is
            // rewarded.
            if (achievementData != null && SingleSceneSingleton<RewardManager>.Instance != null)
            {
                SpilEvents.TrackMilestoneAchievedEvent("achievement_" + achievementData.name);
                SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Achievement, achievementData.rewardData, name, string.Empty, null, 0);
            }
            else
            {
                Debug.LogError("Unable to show achievement reward!");
            }
        }
        else
        {
            Debug.LogError("Unable to show achievement reward!");
        }
    }
}
