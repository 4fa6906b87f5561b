/*
 * Daily challenge race download: a list of race data entries, initialized empty, plus an array of
 * random ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeDownloadRaceResponse
{
    public List<DailyChallengeRaceData> RaceData = new List<DailyChallengeRaceData>();
    public int[] RandomId;
}
