// Stand-in for the Unity engine API (UnityEngine.SleepTimeout), headless; see README.
namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
