/*
 * One daily challenge leaderboard entry: current and previous rank, name, distance score, a flag
 * marking the user, and the character, ride and level used.
 */
using System;

[Serializable]
public class DailyChallengeScoreRankResponse
{
    public int Rank;
    public int PreviousRank;
    public string Name;
    public float DistanceScore;
    public bool IsUser;
    public string CharacterId;
    public string RideId;
    public int PlayerLevel;
}
