// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.Local), headless; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    // The plain local platform: authenticates the local stand-in user at once and keeps reported
    // achievement progress and scores in memory. Callbacks are answered at once.
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();
        private readonly Dictionary<string, double> progress = new Dictionary<string, double>();
        private readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void Authenticate(ILocalUser who, Action<bool> callback)
        {
            // The user passed in is ignored and this platform's own user is signed in instead,
            // whereas Unity's Local platform signs in the user it is given.
            user.authenticated = true;
            if (callback != null)
            {
                callback(true);
            }
        }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            List<IUserProfile> profiles = new List<IUserProfile>();
            if (userIDs != null)
            {
                foreach (string userID in userIDs)
                {
                    if (userID == user.id)
                    {
                        profiles.Add(user);
                    }
                }
            }
            if (callback != null)
            {
                callback(profiles.ToArray());
            }
        }

        public void ReportProgress(string achievementID, double value, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                double old;
                progress[achievementID] = progress.TryGetValue(achievementID, out old) ? Math.Max(old, value) : value;
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public void LoadAchievements(Action<IAchievement[]> callback)
        {
            List<IAchievement> list = new List<IAchievement>();
            foreach (KeyValuePair<string, double> pair in progress)
            {
                list.Add(new Achievement { id = pair.Key, percentCompleted = pair.Value });
            }
            if (callback != null)
            {
                callback(list.ToArray());
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                long old;
                if (!bestScores.TryGetValue(board, out old) || score > old)
                {
                    bestScores[board] = score;
                }
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            if (callback != null)
            {
                callback(ScoresOf(leaderboardID));
            }
        }

        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            IScore[] list = ScoresOf(board.id);
            Leaderboard local = board as Leaderboard;
            if (local != null)
            {
                local.scores = list;
                local.localUserScore = list.Length > 0 ? list[0] : new Score { leaderboardID = board.id, userID = user.id };
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public ILeaderboard CreateLeaderboard()
        {
            return new Leaderboard();
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI()
        {
        }

        // The reported progress of an achievement (tests read it); 0 when nothing was reported.
        public double GetProgress(string achievementID)
        {
            double value;
            return progress.TryGetValue(achievementID, out value) ? value : 0.0;
        }

        private IScore[] ScoresOf(string board)
        {
            long value;
            if (board == null || !bestScores.TryGetValue(board, out value))
            {
                return new IScore[0];
            }
            return new IScore[] { new Score { leaderboardID = board, value = value, userID = user.id, rank = 1 } };
        }
    }
}
