/*
 * Authenticates the local user with Google Play Games through Unity's Social API, using a
 * coroutine that waits for the platform callback. A flag stored in player data, together with a
 * flag held for the current session, lets later non-forced calls skip another attempt and only
 * report the current state. The callback receives the result whether or not a coroutine runs.
 */
using System;
using System.Collections;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAuth : Singleton<SocialAuth>
{
    #region Private
    private bool localDidattemptAuthentication = false;
    /// <summary>
    /// Null while an attempt is pending; OnAuthenticate fills it in and AuthenticateRoutine checks
    /// it each frame.
    /// </summary>
    private bool? authenticateRoutineResult = null;
    #endregion

    #region Properties
    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    public bool DidAttemptAuthenticationBefore
    {
        get
        { 
            // Before player data exists, the session flag stands in for the stored one.
            if(PlayerData != null)
            {
                return PlayerData.didAttemptAuthentication;
            }

            return localDidattemptAuthentication;
        }
        set 
        { 
            if(PlayerData != null)
            {
                // Writes only when player data exists; OR-ing in the session flag keeps a set flag
                // from being cleared.
                PlayerData.didAttemptAuthentication = value || localDidattemptAuthentication;
            }
        }
    }
    #endregion

    public Coroutine Authenticate(bool forced = false, Action<bool> callback = null)
    {
        // Skipping needs both flags, so the first non-forced call of each session still tries once
        // unless the user is already authenticated.
        if (!forced && DidAttemptAuthenticationBefore && localDidattemptAuthentication)
        {
            if (callback != null)
            {
                callback.Invoke(Social.localUser.authenticated);
            }

            return null;
        }

        if (Social.localUser.authenticated)
        {
            if (callback != null)
            {
                callback.Invoke(Social.localUser.authenticated);
            }

            return null;
        }

        // The coroutine lets callers yield until authentication ends; a null return means the
        // callback has already run.
        return StartCoroutine(AuthenticateRoutine(forced, callback));
    }

    private IEnumerator AuthenticateRoutine(bool forced, Action<bool> callback)
	{
        PlayGamesPlatform.DebugLogEnabled = false;
        PlayGamesPlatform.Activate();

        authenticateRoutineResult = null;

        PlayGamesPlatform.Instance.Authenticate(OnAuthenticate, !forced);

        // Checks once per frame until OnAuthenticate stores a result.
        while (authenticateRoutineResult == null)
        {
            yield return null;
        }

        bool isAuthenticated = authenticateRoutineResult.Value;
        if (!isAuthenticated)
        {
            Debug.LogError("Unable to authenticate user (Social Platform)");
        }

        if (callback != null)
		{
            callback.Invoke(isAuthenticated);
		}
	}

    private void OnAuthenticate(bool success)
    {
        // Both flags are set before the result, so once the routine resumes, later non-forced
        // calls take the skip path.
        DidAttemptAuthenticationBefore = true;
        localDidattemptAuthentication = true;
    
        authenticateRoutineResult = success;
    }
}
