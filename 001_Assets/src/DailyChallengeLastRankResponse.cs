/*
 * Last-rank response: a list of league and rank pairs, initialized empty rather than null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeLastRankResponse
{
    public List<DailyChallengeLastRankData> lastRankDataList = new List<DailyChallengeLastRankData>();
}

[Serializable]
public class DailyChallengeLastRankData
{
    public string league;
    public int rank;
}
