// Stand-in for the Unity engine API (UnityEngine.SocialPlatforms.Range), headless; see README.
namespace UnityEngine.SocialPlatforms
{
    public struct Range
    {
        public int from;
        public int count;

        public Range(int fromValue, int valueCount)
        {
            from = fromValue;
            count = valueCount;
        }
    }
}
