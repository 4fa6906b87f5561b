// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.ISocialPlatform), headless; see README.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Declares fewer members than Unity's interface, which also has LoadAchievementDescriptions
    /// and CreateAchievement.
    /// </summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void LoadAchievements(Action<IAchievement[]> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void LoadScores(string leaderboardID, Action<IScore[]> callback);

        void LoadScores(ILeaderboard board, Action<bool> callback);

        ILeaderboard CreateLeaderboard();

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }
}
