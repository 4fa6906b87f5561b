/*
 * Request for a range of daily challenge scores, optionally including the player's own; endRange
 * defaults to -1 and the identifier strings to empty.
 */
using System;

[Serializable]
public class DailyChallengeRetrieveScoresRequest : BaseRequest
{
	public int startRange;
	public int endRange = -1;
    public bool includeSelf;

    public string guestUserId = String.Empty;
    public string leaderboardIdentifier = String.Empty;
}
