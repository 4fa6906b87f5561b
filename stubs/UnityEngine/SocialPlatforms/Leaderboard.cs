// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.Leaderboard), headless; see README.
using System;

namespace UnityEngine.SocialPlatforms
{
    public class Leaderboard : ILeaderboard
    {
        public string id { get; set; }
        public UserScope userScope { get; set; }
        public Range range { get; set; } = new Range(1, 10);
        public TimeScope timeScope { get; set; } = TimeScope.AllTime;
        public IScore localUserScore { get; internal set; } = new Score();
        public IScore[] scores { get; internal set; } = new IScore[0];
        public bool loading { get; internal set; }

        public void LoadScores(Action<bool> callback)
        {
            Social.Active.LoadScores(this, callback);
        }
    }
}
