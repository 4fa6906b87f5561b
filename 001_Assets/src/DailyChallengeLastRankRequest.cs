/*
 * Request for the last daily challenge rank of a guest user on a given leaderboard.
 */
using System;

[Serializable]
class DailyChallengeLastRankRequest : BaseRequest
{
    public string GuestUserId;
    public string LeaderboardIdentifier;
}
