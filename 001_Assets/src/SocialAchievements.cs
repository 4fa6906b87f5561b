/*
 * Keeps achievement progress in the local player model and mirrors it to Unity's Social platform.
 * Every platform request first runs the shared authenticate-and-load routine, which signs in
 * through SocialAuth and fills the cached achievement list. Setting progress then reports to the
 * platform, while getting progress reads the cached list. Results come back through callbacks, and
 * each request runs as a coroutine on this singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAchievements : Singleton<SocialAchievements>
{
	/// <summary>
	/// Stays null until the platform returns a list, so null means not loaded.
	/// </summary>
	private List<IAchievement> achievements;
	/// <summary>
	/// Makes a failed load log only once.
	/// </summary>
	private bool didAchievementLoadFail;
    
    private PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet {
        get {
            return GameController.DataSheet;
        }
    }


    private void OnUserAuthenticated(bool success)
    {
        if (success) {
            Social.LoadAchievements(OnAchievementsLoaded);
        } else {
            Debug.LogError("Failed to authenticate user");
        }
    }

    private void OnAchievementsLoaded(IAchievement[] data)
    {
        if (data == null) {

            if (!didAchievementLoadFail) {
                Debug.LogError("Failed to load achievements");
                didAchievementLoadFail = true;
            }
            return;
        }

        achievements = new List<IAchievement>(data);
    }

    public void LoadAchievements(bool forceAuth, Action<bool> callback)
    {
        StartCoroutine(AuthenticateAndLoadAchievementsRoutine(forceAuth,callback));
    }

	public void SetAchievementProgress(int id, double progress, bool forceAuth, Action<bool> callback) {
        // Local progress is written before any platform call. An achievement that is already
        // completed is left untouched, and its callback is never called.
        PlayerAchievementModel model = GameController.PlayerData.Achievements;
        bool didComplete = model.DidCompleteAchievement(id);
        if (didComplete)
            return;

        model.SetAchievementProgress(id, progress);
        // The reward is granted locally at 100 or more, even if the later platform report fails.
        if (progress >= 100 && !didComplete) {
            model.GiveAchievementReward(id);
        }

        StartCoroutine(SetAchievementProgressRoutine(id, progress, forceAuth, callback));
    }

    public void GetAchievementProgress(int id, bool forceAuth, Action<double> callback)
    {
        StartCoroutine(GetAchievementProgressRoutine(id, forceAuth, callback));
    }

    private IEnumerator SetAchievementProgressRoutine(int id, double progress, bool forceAuth, Action<bool> callback)
	{
		yield return StartCoroutine(AuthenticateAndLoadAchievementsRoutine(forceAuth, (success) =>
		{
			if (!success) {
				callback?.Invoke(false);
				return;
			}

            // The numeric id is mapped to the platform's string identifier through the data sheet.
            string identifier = (string)DataSheet.Achievements.GetSocialIdentifierById(id);

			if (string.IsNullOrEmpty(identifier))
			{
                Debug.LogError("Unable to get achievement identifier");
				callback?.Invoke(false);
				return;
			}

			Social.ReportProgress(identifier, progress, callback);
		}));
	}

	private IEnumerator GetAchievementProgressRoutine(int id, bool forceAuth, Action<double> callback)
	{
		yield return StartCoroutine(AuthenticateAndLoadAchievementsRoutine(forceAuth, (success) =>
		{
			if (!success) {
				callback?.Invoke(0);
				return;
			}

            string identifier = (string)DataSheet.Achievements.GetSocialIdentifierById(id);

			if (string.IsNullOrEmpty(identifier))
			{
                Debug.LogError("Unable to get achievement identifier");
                callback?.Invoke(0);
				return;
			}

			// Only the cached list is searched, and an identifier that is not in it reports 0.
			for (int i = 0; i < achievements.Count; i++)
			{
				if (achievements[i].id == identifier)
				{
					callback?.Invoke(achievements[i].percentCompleted);
					return;
				}
			}

            callback?.Invoke(0);
		}));
	}

	private IEnumerator AuthenticateAndLoadAchievementsRoutine(bool forceAuthenticate, Action<bool> callback)
	{
		bool isAuthenticated = false;

		// isAuthenticated is read after the yielded authentication finishes. If the callback has
		// not run by then, it stays false.
		yield return Singleton<SocialAuth>.Instance.Authenticate(forceAuthenticate, (success) =>
		{
			isAuthenticated = success;
		});

		if (!isAuthenticated) {
			callback?.Invoke(false);
			yield break;
		}

        bool achievementsLoaded = AreAchievementsLoaded();

        if (!achievementsLoaded) {
            Social.LoadAchievements(OnAchievementsLoaded);

            // Waits up to 10 seconds of real time, unaffected by time scale, checking each frame
            // whether OnAchievementsLoaded has filled the list.
            float timeout = 10f;
            while (timeout > 0 && !AreAchievementsLoaded()) {
                timeout -= Time.unscaledDeltaTime;
                yield return null;
            }

            achievementsLoaded = AreAchievementsLoaded();
            if (!achievementsLoaded) {
                callback?.Invoke(false);
                yield break;
            }
        }

        callback?.Invoke(true);
	}

	private bool AreAchievementsLoaded()
	{
		return achievements != null;
	}
}
