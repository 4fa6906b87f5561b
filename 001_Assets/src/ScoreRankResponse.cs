/*
 * Leaderboard entry that is either deserialized from JSON or built from a Unity social platform
 * score.
 */
using System;
using UnityEngine.SocialPlatforms;

[Serializable]
public class ScoreRankResponse
{ 
    public string UserId;
    public int Rank;
    public string Name;
    public float Score;
    public bool IsUser;

	public ScoreRankResponse() {}

    public ScoreRankResponse(IScore score, string userName, bool isUser)
	{
		// Stores one less than the platform rank, so a platform rank of 1 becomes 0; the long
		// score value is converted to float.
		Rank = score.rank - 1;
        Score = (float)score.value;
        Name = userName;
        IsUser = isUser;
	}
}
