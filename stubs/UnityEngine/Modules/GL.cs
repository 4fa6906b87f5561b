// Stand-in for the Unity engine API (UnityEngine.GL), headless; see README.
namespace UnityEngine
{
    // Plain: draws nothing.
    public static class GL
    {
        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadPixelMatrix(float left, float right, float bottom, float top)
        {
        }
    }
}
