// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.IUserProfile), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }
}
