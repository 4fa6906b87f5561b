// Stand-in for the Unity engine API (UnityEngine.FogMode), headless; see README.
namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }
}
