// Stand-in for the Unity engine API (UnityEngine.Input), headless: no touch, no key is pressed; see README.
namespace UnityEngine
{
    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }
}
