// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.UserScope), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public enum UserScope
    {
        Global = 0,
        FriendsOnly = 1
    }
}
