/*
 * Daily challenge info: the current time in UTC and local forms as longs, and a list of
 * yesterday's top three players.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeInfoResponse
{
    public long CurrentDateTimeUTCNow;
    public long CurrentDateTimeNow;
    public List<TopPlayerData> YesterdayTop3Players = new List<TopPlayerData>();
}

[Serializable]
public class TopPlayerData
{
    public int rank;
    public string name;
    public string leagueName;
    /// <summary>
    /// Starts at -1, so an entry whose JSON leaves out the level keeps -1.
    /// </summary>
    public int playerLevel = -1;
}
