// Stand-in for the Unity engine API (UnityEngine.RuntimePlatform), headless; see README.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
        tvOS = 31
    }
}
