// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.Score), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public class Score : IScore
    {
        public string leaderboardID { get; set; }
        public long value { get; set; }
        public string userID { get; set; }
        public int rank { get; set; }
    }
}
