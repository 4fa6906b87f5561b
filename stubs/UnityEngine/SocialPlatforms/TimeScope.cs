// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.TimeScope), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope
    {
        Today = 0,
        Week = 1,
        AllTime = 2
    }
}
