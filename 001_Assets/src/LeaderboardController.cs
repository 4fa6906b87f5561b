/*
 * Reads and submits per-level leaderboard scores through the game's web request layer. Each public
 * call starts a coroutine. The coroutine first checks network reachability, then builds a request
 * for the leaderboard named from the level number. It then polls that request once per frame until
 * it is done. Results go back through the caller's callback: a padded score list or null for
 * reads, and null or an error message for submits. The player's login token in the shared player
 * data decides whether the player's own rank can be requested.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardController : Singleton<LeaderboardController>
{
    /// <summary>
    /// A level number of 3 formats to the identifier campaign_level_3.
    /// </summary>
    private const string LeaderboardIdentifierFormat = "campaign_level_{0}";

    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public void RetrieveScores(int levelIdentifier, int startRange, int endRange, bool includeSelf,
        System.Action<List<ScoreRankResponse>> callback)
    {
        StartCoroutine(RetrieveScoresRoutine(levelIdentifier, startRange, endRange, includeSelf, callback));
    }

    private IEnumerator RetrieveScoresRoutine(int levelIdentifier, int startRange, int endRange, bool includeSelf,
        System.Action<List<ScoreRankResponse>> callback)
    {
        // With no network the callback gets null at once and no request is sent.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            callback(null);
            yield break;
        }

        var leaderboardIdentifier = string.Format(LeaderboardIdentifierFormat, levelIdentifier);

        // The player's own rank is asked for only when a login token exists and the caller passed
        // includeSelf; a logged-out caller passing true still sends false.
        var request = new ScoresRequest
        {
            leaderboardIdentifier = leaderboardIdentifier,
            startRange = startRange,
            endRange = endRange,
            includeSelf = string.IsNullOrEmpty(PlayerData.LoginToken) == false,
        };

        if (!includeSelf)
        {
            request.includeSelf = false;
        }

        var webRequest = new WebRequest<ScoreRanksResponse>("leaderboard/list", HttpRequestMethod.POST, request, true);

        // Yields one frame at a time until the request finishes, so a sent request always answers
        // on a later frame.
        while (webRequest.IsDone() == false)
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        if (string.IsNullOrEmpty(response.Error) && response.content != null)
        {
            var leaderboard = response.content.scores;
            // Pads with blank entries to a fixed row count using the caller's includeSelf, not the
            // flag that was sent. For example, a range of 0 to 10 with includeSelf needs 11 rows,
            // so 7 returned scores get 4 blanks.
            var targetLength = endRange - startRange + (includeSelf ? 1 : 0);
            while (leaderboard.Count < targetLength)
            {
                leaderboard.Add(new ScoreRankResponse());
            }

            callback(leaderboard);
        }
        else
        {
            // Any error or missing content reports null, the same as being offline.
            callback(null);
        }
    }

    public void SubmitScore(int levelIndex, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat score, System.Action<string> callback)
    {
        StartCoroutine(SubmitScoreRoutine(levelIndex, score, callback));
    }

    private IEnumerator SubmitScoreRoutine(int levelIndex, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat score, System.Action<string> callback)
    {
        // Offline submission passes this message to the callback as the error string instead of
        // null.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogWarning("Unable to submit score, user is not connected!");
            callback("Unable to submit score, user is not connected!");
            yield break;
        }

        var leaderboardIdentifier = string.Format(LeaderboardIdentifierFormat, levelIndex);

        var request = new SubmitScoreRequest
        {
            leaderboardIdentifier = leaderboardIdentifier,
            score = score
        };

        var webRequest = new WebRequest<BoolResponse>("leaderboard", HttpRequestMethod.POST, request, true);

        while (webRequest.IsDone() == false)
        {
            yield return null;
        }

        var response = webRequest.GetResponse();
        // Null means success; any non-empty error text is passed through unchanged.
        if (string.IsNullOrEmpty(response.Error) == false)
        {
            callback(response.Error);
        }
        else
        {
            callback(null);
        }
    }
}
