/*
 * Builds one user level entry from a raw row: level, required XP and ticket cap are copied, and
 * the six reward columns are bundled into a DataReward.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;


[Serializable]
public class DataUserLevel
{
    public ObscuredInt level;
    public ObscuredInt requiredXp;
    public ObscuredInt maxTickets;
    public DataReward rewardData;

    public DataUserLevel()
    {
    }

    public DataUserLevel(RawDataSheet.RawUserLevelsData raw)
    {
        this.level = raw.level;
        this.requiredXp = raw.requiredXp;
        this.maxTickets = raw.maxTickets;
        this.rewardData = new DataReward(raw.diamondAmount, raw.goldAmount, raw.ticketAmount, raw.xpAmount, raw.scoreAmount, raw.otherPrizes);
    }
}
