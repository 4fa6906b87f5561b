// Stand-in for the Unity engine API (UnityEngine.Graphics), headless; see README.
namespace UnityEngine
{
    // Plain: draws nothing.
    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture)
        {
        }
    }
}
