// Stand-in for the Unity engine API (UnityEngine.CanvasRenderer), headless; see README.
namespace UnityEngine
{
    /// Holds the colour and alpha a UI element would be drawn with.
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public void SetColor(Color value)
        {
            color = value;
        }

        public Color GetColor()
        {
            return color;
        }

        public void SetAlpha(float alpha)
        {
            color.a = alpha;
        }

        public float GetAlpha()
        {
            return color.a;
        }
    }
}
