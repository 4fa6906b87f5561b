// Stand-in for the Unity engine API (UnityEngine.Space), headless; see README.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }
}
