/*
 * Holds one achievement read from the raw sheet: its id, its name, its Game Center and Google Play
 * identifiers, and a reward bundle built from the row's currency, XP, score and other prize
 * columns.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataAchievement
{
	public ObscuredInt id;
	public ObscuredString name;
    public ObscuredString gameCenterIdentifier;
    public ObscuredString googlePlayIdentifier;
	public DataReward rewardData;

	public DataAchievement()
	{
	}

	public DataAchievement(RawDataSheet.RawAchievementsData raw)
	{
		id = raw.id;
		name = raw.name;
	    gameCenterIdentifier = raw.gameCenterIdentifier;
        googlePlayIdentifier = raw.googlePlayIdentifier;
		rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.ticketAmount, raw.xpAmount, raw.scoreAmount, raw.otherPrizes);
	}
}
