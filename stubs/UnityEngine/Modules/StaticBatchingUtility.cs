// Stand-in for the Unity engine API (UnityEngine.StaticBatchingUtility), headless; see README.
namespace UnityEngine
{
    // Plain: nothing is batched.
    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot)
        {
        }

        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
