/*
 * Response wrapper holding a list of leaderboard score entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ScoreRanksResponse
{
    public List<ScoreRankResponse> scores;
}
