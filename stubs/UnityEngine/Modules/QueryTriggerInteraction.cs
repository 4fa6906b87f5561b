// Stand-in for the Unity engine API (UnityEngine.QueryTriggerInteraction), headless; see README.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
