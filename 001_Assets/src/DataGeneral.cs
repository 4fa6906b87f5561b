/*
 * Pairs a general identifier from the raw sheet with a reward bundle built from the row's diamond,
 * gold, ticket, XP, score and other prize columns.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class DataGeneral
{
    public string identifier;
    public DataReward rewardData;

    public DataGeneral(RawDataSheet.RawGeneralData raw)
    {
        identifier = raw.identifier;
        rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.ticketAmount, raw.xpAmount, raw.scoreAmount, raw.otherPrizes);
    }
}
