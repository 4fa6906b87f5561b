/*
 * Leaderboard query for a rank range on one leaderboard, optionally including the player's own
 * score.
 */
using System;

[Serializable]
public class ScoresRequest : BaseRequest
{
    public string leaderboardIdentifier;
    public int startRange;
    public int endRange;
    public bool includeSelf;
}
