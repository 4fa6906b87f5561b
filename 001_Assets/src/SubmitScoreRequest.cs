/*
 * Request submitting one float score to the named leaderboard.
 */
using System;

[Serializable]
public class SubmitScoreRequest : BaseRequest
{
    public string leaderboardIdentifier;
    public float score;
}
