/*
 * Keeps one record per level with the best time, the score from that run and whether the diamond
 * was picked up, and works out star totals from those times using the level data sheet. Every
 * lookup goes through GetById, which caches the last match and deletes records whose fastest time
 * is zero, so a zero time means no result. SetLevelScore writes the outcome of a finished run, and
 * Merge combines two saved models by keeping the faster time per level. The unlock check walks the
 * data sheet's level list in order, comparing the player's experience level and recorded times.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerLevelScoreModel
{
	/// <summary>
	/// The record GetById returned last; it is checked first, so repeated queries for the same
	/// level skip the list scan.
	/// </summary>
	private PlayerLevelScore latestRetrieved;

	private ParsedDataSheet DataSheet => GameController.DataSheet;

	private PlayerData PlayerData => GameController.PlayerData;

	public List<PlayerLevelScore> levelScores = new List<PlayerLevelScore>();

	/// <summary>
	/// Linear search by level id. A matching record with a fastest time of zero is removed on the
	/// spot and the scan continues, so a later record with the same id can still be found. Returns
	/// null when no usable record matches.
	/// </summary>
	private PlayerLevelScore GetById(int levelIdentifier)
	{
		if (latestRetrieved != null && levelIdentifier == latestRetrieved.levelIdentifier)
		{
			return latestRetrieved;
		}
		for (int i = 0; i < levelScores.Count; i++)
		{
			if (levelScores[i].levelIdentifier == levelIdentifier)
			{
				if (levelScores[i].fastestTime == 0f)
				{
					// The post-decrement keeps i on the element that slid into the removed slot.
					levelScores.RemoveAt(i--);
					continue;
				}
				latestRetrieved = levelScores[i];
				return levelScores[i];
			}
		}
		return null;
	}

	public ObscuredLong GetLevelHighscoreById(int levelIdentifier)
	{
		PlayerLevelScore levelScore = GetById(levelIdentifier);
		if (levelScore == null)
		{
			return 0L;
		}
		return levelScore.highScore;
	}

	public ObscuredFloat GetLevelFastestTimeById(int levelIdentifier)
	{
		PlayerLevelScore levelScore = GetById(levelIdentifier);
		if (levelScore == null)
		{
			// float.MaxValue stands for no recorded time, so any real run compares as faster;
			// GetLastUnlockedLevelBasedOnPlayerLevelAndScores tests for this value.
			return float.MaxValue;
		}
		return levelScore.fastestTime;
	}

	public ObscuredBool GetDiamondCollectedById(int levelIdentifier)
	{
		PlayerLevelScore levelScore = GetById(levelIdentifier);
		if (levelScore == null)
		{
			return false;
		}
		return levelScore.didCollectDiamond;
	}

	/// <summary>
	/// Sums the stars the data sheet grants for each stored level's fastest time, then adds the
	/// console cheat offset when it is nonzero.
	/// </summary>
	public ObscuredInt GetTotalLevelStars()
	{
		ObscuredInt totalStars = 0;
		for (int i = 0; i < levelScores.Count; i++)
		{
			ObscuredInt levelStars = DataSheet.Levels.GetLevelStarCountByTime(levelScores[i].levelIdentifier, levelScores[i].fastestTime);
			totalStars += levelStars;
		}
		if (UphillRushConsoleCommands.StarCountCheatValue != 0)
		{
			totalStars += UphillRushConsoleCommands.StarCountCheatValue;
		}
		return totalStars;
	}

	/// <summary>
	/// Returns true when a new record was added or the stored time and score were replaced. The
	/// diamond flag is sticky and is set before the time check. Example: stored 42.0s, a new 45.0s
	/// run with the diamond returns false but sets the flag; a new 40.0s run replaces both time and
	/// score, even if its score is lower.
	/// </summary>
	public bool SetLevelScore(ObscuredInt levelIdentifier, ObscuredLong score, ObscuredFloat time, ObscuredBool didCollectDiamond)
	{
		PlayerLevelScore levelScore = GetById(levelIdentifier);
		if (levelScore == null)
		{
			levelScores.Add(new PlayerLevelScore(levelIdentifier, score, time, didCollectDiamond));
			return true;
		}
		if (didCollectDiamond)
		{
			levelScore.didCollectDiamond = true;
		}
		// A stored time of zero never blocks an update, and an equal time overwrites.
		if (levelScore.fastestTime < time && levelScore.fastestTime != 0f)
		{
			return false;
		}
		levelScore.highScore = score;
		levelScore.fastestTime = time;
		return true;
	}

	/// <summary>
	/// Starts from a copy of primary's list, whose records are shared rather than cloned, and drops
	/// zero-time entries on both sides. It then adds secondary levels that primary lacks; for
	/// levels present in both, it takes secondary's time and score only when strictly faster, and
	/// keeps the diamond if either side collected it.
	/// Example: primary 30s and secondary 28s for level 5 give 28s with secondary's score.
	/// </summary>
	public static PlayerLevelScoreModel Merge(PlayerLevelScoreModel primary, PlayerLevelScoreModel secondary)
	{
		PlayerLevelScoreModel merged = new PlayerLevelScoreModel();
		merged.levelScores = new List<PlayerLevelScore>(primary.levelScores);
		List<PlayerLevelScore> secondaryScores = secondary.levelScores;
		for (int i = 0; i < merged.levelScores.Count; i++)
		{
			if (merged.levelScores[i].fastestTime == 0f)
			{
				merged.levelScores.RemoveAt(i--);
			}
		}
		for (int j = 0; j < secondaryScores.Count; j++)
		{
			if (secondaryScores[j].fastestTime == 0f)
			{
				secondaryScores.RemoveAt(j--);
			}
		}
		for (int k = 0; k < secondaryScores.Count; k++)
		{
			int mergedIndex = merged.levelScores.FindIndex((PlayerLevelScore score) => score.levelIdentifier == secondaryScores[k].levelIdentifier);
			if (mergedIndex == -1)
			{
				merged.levelScores.Add(secondaryScores[k]);
			}
			else
			{
				if (secondaryScores[k].didCollectDiamond)
				{
					merged.levelScores[mergedIndex].didCollectDiamond = true;
				}
				if (secondaryScores[k].fastestTime < merged.levelScores[mergedIndex].fastestTime)
				{
					merged.levelScores[mergedIndex].fastestTime = secondaryScores[k].fastestTime;
					merged.levelScores[mergedIndex].highScore = secondaryScores[k].highScore;
				}
			}
		}
		return merged;
	}

	/// <summary>
	/// One-shot read: returns true at most once each time shouldShowUnlock is set, clearing the
	/// flag as it reads it.
	/// </summary>
	public bool CheckForNewScoreUnlock(ObscuredInt levelIdentifier)
	{
		PlayerLevelScore levelScore = GetById(levelIdentifier);
		if (levelScore == null)
		{
			return false;
		}
		if (levelScore.shouldShowUnlock)
		{
			levelScore.shouldShowUnlock = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Gathers the records for a fixed range of level ids per world. Ids with no usable record add
	/// null, which the star sum skips. Unknown world indexes fall back to the total over all
	/// levels.
	/// </summary>
	public ObscuredInt GetEarnedStarsForWorld(int selectedWorldIndex)
	{
		List<PlayerLevelScore> worldScores = new List<PlayerLevelScore>();
		switch (selectedWorldIndex)
		{
		case 1:
			for (int j = 1; j <= 20; j++)
			{
				worldScores.Add(GetById(j));
			}
			break;
		case 2:
			for (int k = 21; k <= 40; k++)
			{
				worldScores.Add(GetById(k));
			}
			break;
		case 3:
			for (int i = 41; i <= 60; i++)
			{
				worldScores.Add(GetById(i));
			}
			break;
		default:
			Debug.LogWarning("Unable to retrieve stars for unkown world identifier " + selectedWorldIndex);
			return GetTotalLevelStars();
		}
		return GetTotalLevelStarsForLevels(worldScores);
	}

	public ObscuredInt GetFinishedLevelCountForWorld(int selectedWorldIndex)
	{
		return levelScores.FindAll((PlayerLevelScore score) => DataSheet.Levels.GetWorldIndexForLevelIndex(score.levelIdentifier) == selectedWorldIndex).Count;
	}

	/// <summary>
	/// Walks the data sheet's levels in order and stops at the first one that either needs more
	/// than the player's level or has no recorded time, returning its 1-based number. Example:
	/// player level 5, levels 1 and 2 have times, and level 3 requires 2 but has no time; the loop
	/// stops at i = 2 and returns 3.
	/// </summary>
	public int GetLastUnlockedLevelBasedOnPlayerLevelAndScores()
	{
		int playerLevel = PlayerData.Experience.PlayerLevel;
		int result = Math.Max(DataSheet.Levels.levels.Count - 1, 0);
		for (int i = 0; i < DataSheet.Levels.levels.Count; i++)
		{
			if (playerLevel < DataSheet.Levels.levels[i].levelsToPlay)
			{
				result = i;
				break;
			}
			float fastestTime = PlayerData.LevelScores.GetLevelFastestTimeById(i + 1);
			int starCount = DataSheet.Levels.GetLevelStarCountByTime(i + 1, fastestTime);
			int playedStarCount = -1;
			// This test only separates played levels from unplayed ones; the star count itself
			// does not have to be positive.
			if (fastestTime > 0f && fastestTime != float.MaxValue)
			{
				playedStarCount = starCount;
			}
			if (playedStarCount < 0)
			{
				result = i;
				break;
			}
		}
		return result + 1;
	}

	private int GetTotalLevelStarsForLevels(List<PlayerLevelScore> levelScores)
	{
		int totalStars = -1;
		int scoredLevelCount = 0;
		for (int i = 0; i < levelScores.Count; i++)
		{
			PlayerLevelScore playerLevelScore = levelScores[i];
			if (playerLevelScore != null)
			{
				scoredLevelCount++;
				totalStars += DataSheet.Levels.GetLevelStarCountByTime(playerLevelScore.levelIdentifier, playerLevelScore.fastestTime);
			}
		}
		if (scoredLevelCount > 0)
		{
			totalStars++;
		}
		if (UphillRushConsoleCommands.StarCountCheatValue != 0)
		{
			totalStars += UphillRushConsoleCommands.StarCountCheatValue;
		}
		return totalStars;
	}
}
