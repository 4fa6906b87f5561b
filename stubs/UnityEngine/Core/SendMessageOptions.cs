// Stand-in for the Unity engine API (UnityEngine.SendMessageOptions), headless; see README.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
