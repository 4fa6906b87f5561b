// Stand-in for the Unity engine API (UnityEngine.HideFlags), headless; see README.
namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1
    }
}
