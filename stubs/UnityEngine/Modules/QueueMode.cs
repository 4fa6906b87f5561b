// Stand-in for the Unity engine API (UnityEngine.QueueMode), headless; see README.
namespace UnityEngine
{
    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }
}
