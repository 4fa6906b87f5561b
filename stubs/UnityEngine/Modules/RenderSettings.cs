// Stand-in for the Unity engine API (UnityEngine.RenderSettings), headless; see README.
namespace UnityEngine
{
    // Plain: holds the scene's render settings.
    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color ambientLight { get; set; }
    }
}
