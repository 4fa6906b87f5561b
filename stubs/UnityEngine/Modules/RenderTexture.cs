// Stand-in for the Unity engine API (UnityEngine.RenderTexture), headless; see README.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }
}
