// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.IAchievement), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }
}
