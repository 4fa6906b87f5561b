/*
 * Submits and reads scores through Unity's Social platform API, keyed by an endless id. Both paths
 * authenticate through SocialAuth first. A read loads the top rows of the leaderboard, then loads
 * those users' profiles to resolve names, and builds a list of score rows. Read results are cached
 * per leaderboard for two minutes. The class fields carry one read at a time across the callbacks,
 * from RetrieveScores through OnSocialScoresRetrieved to OnUsersRetrieved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialLeaderboards : Singleton<SocialLeaderboards>
{
    /// <summary>
    /// Number of rows requested from the platform; a local player ranked below this replaces the
    /// last row.
    /// </summary>
    private const int C_leaderboardSize = 6;
    /// <summary>
    /// Platform leaderboard identifiers indexed by endless id.
    /// </summary>
    private string[] leaderboardIdentifiers = new string[]
    {
        "CgkI-fu20tEMEAIQDw",
    };
    private string cachedIdentifier;
    private DateTime cachedLeaderboardTime;
    private List<ScoreRankResponse> cachedLeaderboards;
    /// <summary>
    /// Set once authentication succeeds and cleared when the read finishes; while it is set, new
    /// reads return without a callback.
    /// </summary>
    private Action<List<ScoreRankResponse>> retrieveScoreCallback;
    private ILeaderboard activeLeaderboard;

    private PlayerData PlayerData => GameController.PlayerData;
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    public void SubmitScore(int endlessId, long score, Action<bool> callback)
    {
        StartCoroutine(SubmitScoreRoutine(endlessId, score, callback));
    }

    private IEnumerator SubmitScoreRoutine(int endlessId, long score, Action<bool> callback)
    {
        // Ids at or beyond the array length report false without contacting the platform.
        if (endlessId >= leaderboardIdentifiers.Length)
        {
            Debug.LogError("SubmitScore::Invalid endless id for leaderboards. " + endlessId);
            callback?.Invoke(false);
            yield break;
        }

        var isAuthenticated = false;
        // Waits for the authentication coroutine, taking its result from the callback.
        yield return SocialAuth.Instance.Authenticate(false, success => { isAuthenticated = success; });

        if (isAuthenticated == false)
        {
            Debug.Log("SubmitScore::Cannot report score because user is not authenticated");
            callback(false);
            yield break;
        }

        var socialIdentifier = leaderboardIdentifiers[endlessId];
        Debug.LogFormat("SubmitScore::Reporting score with identifier \"{0}\"", socialIdentifier);
        // The caller's callback is handed straight to the platform, which reports success or
        // failure.
        Social.ReportScore(score, socialIdentifier, callback);
    }

    public void RetrieveScores(int endlessId, Action<List<ScoreRankResponse>> callback)
    {
        // A call made while a read is running is dropped, and its callback never fires.
        if (retrieveScoreCallback != null)
        {
            // Disallow retrieving scores when we're actively retrieving
            return;
        }

        var identifier = leaderboardIdentifiers[endlessId];

        // Serves the cache when the same leaderboard was read less than two minutes ago. The time
        // is reset to DateTime's minimum while a load runs, so an unfinished load never counts as
        // fresh.
        if (cachedIdentifier == identifier && cachedLeaderboardTime > DateTime.UtcNow.AddMinutes(-2))
        {
            callback(cachedLeaderboards);
            return;
        }

        SocialAuth.Instance.Authenticate(true, success =>
        {
            if (!success)
            {
                Debug.Log("SubmitScore::Cannot load scores because user is not authenticated");
                callback?.Invoke(null);
                return;
            }

            retrieveScoreCallback = callback;
            cachedIdentifier = identifier;
            cachedLeaderboards = null;
            cachedLeaderboardTime = new DateTime();

            activeLeaderboard = Social.CreateLeaderboard();
            activeLeaderboard.id = cachedIdentifier;
            // A range starting at 0 and spanning six entries, over all time and all players.
            activeLeaderboard.range = new UnityEngine.SocialPlatforms.Range(0, C_leaderboardSize);
            activeLeaderboard.timeScope = TimeScope.AllTime;
            activeLeaderboard.userScope = UserScope.Global;
            activeLeaderboard.LoadScores(OnSocialScoresRetrieved);
        });
    }

    private void OnSocialScoresRetrieved(bool success)
    {
        if (!success)
        {
            // On failure the identifier is cleared so the next call reloads. The callback gets the
            // cache, which is null because it was cleared when this load began.
            activeLeaderboard = null;
            cachedIdentifier = null;
            retrieveScoreCallback?.Invoke(cachedLeaderboards);
            retrieveScoreCallback = null;
            return;
        }

        // Collects the user ids of the returned scores so all their names load in one call.
        var userIds = new string[activeLeaderboard.scores.Length];
        for (var i = 0; i < activeLeaderboard.scores.Length; ++i)
        {
            userIds[i] = activeLeaderboard.scores[i].userID;
        }

        Social.LoadUsers(userIds, OnUsersRetrieved);
    }

    private void OnUsersRetrieved(IUserProfile[] userProfiles)
    {
        // Fallback prefix from the localized "unknown" text; profiles without a user name become
        // this prefix plus their id.
        var unknownName = Singleton<TSLocalization>.Instance.GetTranslation("unknown") + "_";
        var idLookup = new Dictionary<string, string>();
        foreach (var profile in userProfiles)
        {
            var resolvedName = unknownName + profile.id;
            if (!string.IsNullOrEmpty(profile.userName))
            {
                resolvedName = profile.userName;
            }

            // Add expects each profile id once; a repeated id would throw.
            idLookup.Add(profile.id, resolvedName);
        }

        cachedLeaderboards = new List<ScoreRankResponse>();

        for (var i = 0; i < activeLeaderboard.scores.Length; ++i)
        {
            var score = activeLeaderboard.scores[i];
            var userID = activeLeaderboard.scores[i].userID;
            // Scores whose user has no loaded profile get the bare prefix as their name.
            var username = unknownName;
            if (idLookup.ContainsKey(userID))
            {
                username = idLookup[userID];
            }

            Debug.Log($"scores[{i}] = {score.rank}, {score.value}, {username}");
            // The row is marked as the player's own when its name equals the local user's name.
            var leaderboard = new ScoreRankResponse(score, username, username == Social.localUser.userName);
            cachedLeaderboards.Add(leaderboard);
        }

        Debug.Log($"localUserScore = {activeLeaderboard.localUserScore.rank}, {activeLeaderboard.localUserScore.value}, {Social.localUser.userName}");
        // When the local player ranks outside the shown rows, for example rank 42 with six rows,
        // the last row is replaced by the player's own rank, name and score.
        if (activeLeaderboard.localUserScore.rank > C_leaderboardSize)
        {
            cachedLeaderboards[cachedLeaderboards.Count - 1] = new ScoreRankResponse()
            {
                Rank = activeLeaderboard.localUserScore.rank,
                Name = Social.localUser.userName,
                Score = activeLeaderboard.localUserScore.value,
            };
        }

        // Stamping the time after the list is built starts the two-minute cache window. The
        // pending callback is then invoked once and cleared, which allows the next read.
        cachedLeaderboardTime = DateTime.UtcNow;
        activeLeaderboard = null;
        retrieveScoreCallback?.Invoke(cachedLeaderboards);
        retrieveScoreCallback = null;
    }
}
