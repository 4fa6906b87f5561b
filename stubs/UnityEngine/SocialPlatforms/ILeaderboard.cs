// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.ILeaderboard), headless; see README.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        IScore[] scores { get; }
        bool loading { get; }

        void LoadScores(Action<bool> callback);
    }
}
