/*
 * Request for daily challenge ghost data, keyed by a user id and a league.
 */
using System;

[Serializable]
public class DailyChallengeGhostRequest : BaseRequest
{
	public string UserId;
    public string League;
}
