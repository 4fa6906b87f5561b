// Stand-in for the Unity engine API (UnityEngine.SystemInfo), headless; see README.
namespace UnityEngine
{
    public static class SystemInfo
    {
        public static int systemMemorySize
        {
            get { return 4096; }
        }
    }
}
