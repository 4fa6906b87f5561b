// Stand-in for the Unity engine API (UnityEngine.Texture2D), headless; see README.
namespace UnityEngine
{
    // Plain: holds its pixels (white and opaque until set); nothing is uploaded or drawn.
    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal Texture2D() : this(4, 4)
        {
        }

        public Color GetPixel(int x, int y)
        {
            if (pixels == null || width <= 0 || height <= 0)
            {
                return Color.white;
            }
            // Always clamps out-of-range coordinates; Unity clamps or repeats them by the
            // texture's wrap mode.
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return pixels[y * width + x];
        }

        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels == null || width <= 0 || height <= 0)
            {
                return Color.white;
            }
            float fx = u * width - 0.5f;
            float fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx);
            int y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0;
            float ty = fy - y0;
            Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }

        public void SetPixels(Color[] colors)
        {
            EnsurePixels();
            for (int i = 0; i < pixels.Length && i < colors.Length; i++)
            {
                pixels[i] = colors[i];
            }
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        private void EnsurePixels()
        {
            if (pixels == null)
            {
                pixels = new Color[width * height];
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = Color.white;
                }
            }
        }
    }
}
