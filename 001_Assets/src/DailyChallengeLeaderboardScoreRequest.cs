/// <summary>
/// Score submission for a daily challenge leaderboard, including the character, ride and player
/// level used.
/// </summary>
class DailyChallengeLeaderboardScoreRequest : BaseRequest
{
    public string GuestUserId;
	public string LeaderboardIdentifier;
	public float Score;
    public string CharacterId;
    public string RideId;
    public int PlayerLevel;
}
