/*
 * Holds one day of the monthly login calendar, with the raw row's reward columns packed into a
 * single reward object.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class DataMonthlyLogin {
	public ObscuredInt day;
	public DataReward rewardData;
	
	public DataMonthlyLogin(RawDataSheet.RawMonthlyLoginData raw) {
		day = raw.day;
        // The argument order must match the reward constructor: diamond, gold, ticket, xp, score,
        // other.
        rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.ticketAmount, raw.xpAmount, raw.scoreAmount, raw.otherPrizes);
    }
}
