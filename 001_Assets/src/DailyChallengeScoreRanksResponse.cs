/*
 * Score list response holding an own-score entry, null unless set, plus the list of ranked
 * entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DailyChallengeScoreRanksResponse
{
	public DailyChallengeScoreRankResponse ownScore = null;
    public List<DailyChallengeScoreRankResponse> scores = new List<DailyChallengeScoreRankResponse>();
}
