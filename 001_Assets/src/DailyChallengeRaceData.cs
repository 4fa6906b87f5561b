/*
 * One daily challenge race: an array of endless track strings and a world number.
 */
using System;

[Serializable]
public class DailyChallengeRaceData
{
    public string[] RandomizedEndlesTrack;
    public int WorldNumber;
}
