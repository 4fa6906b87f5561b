/*
 * Holds the reward for one league and a band of ranks running from minimumRank to maximumRank.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataDailyChallengeReward
{

    public string league;
    public int minimumRank;
    public int maximumRank;
    public DataReward rewardData;

    public DataDailyChallengeReward(RawDataSheet.RawDailyChallengeRewardData raw)
    {
        league = raw.league;
        minimumRank = raw.minimumRank;
        maximumRank = raw.maximumRank;
        // Ticket and score amounts are fixed at 0; only diamonds, gold, XP and other prizes come
        // from the row.
        rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, 0, raw.xpAmount, 0, raw.otherPrizes);
    }

}
