// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.IScore), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
        int rank { get; }
    }
}
