/*
 * Thin static helpers that forward achievement calls to the SocialAchievements singleton, turning
 * the UphillRushAchievement enum into its integer id.
 */
using System;

public static class AchievementUtil
{
    public static void SetAchievementProgress(UphillRushAchievement achievement, double progress = 100, bool forceAuth = false, Action<bool> callback = null)
	{
		int identifier = (int) achievement;

		Singleton<SocialAchievements>.Instance.SetAchievementProgress(identifier, progress, forceAuth, (success) =>
		{
			callback?.Invoke(success);
		});
	}

	public static void LoadAchievements(bool forceAuth = false, Action<bool> callback = null)
	{
		Singleton<SocialAchievements>.Instance.LoadAchievements(forceAuth, callback);
	}

    /// <summary>
    /// Reports true only at progress 100 or more. Failed requests report 0 progress, so they read
    /// as not completed. callback is invoked without a null check, so it must be supplied.
    /// </summary>
    public static void DidCompleteAchievement(int identifier, bool forceAuth, Action<bool> callback) {
        Singleton<SocialAchievements>.Instance.GetAchievementProgress(identifier, forceAuth, (progress) => {
            callback.Invoke(progress >= 100);
        });
    }
}
