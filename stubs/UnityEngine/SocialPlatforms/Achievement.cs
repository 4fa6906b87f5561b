// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.Achievement), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public class Achievement : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }

        public bool completed
        {
            get { return percentCompleted >= 100.0; }
        }
    }
}
