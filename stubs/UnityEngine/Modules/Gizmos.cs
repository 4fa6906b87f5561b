// Stand-in for the Unity engine API (UnityEngine.Gizmos), headless; see README.
namespace UnityEngine
{
    // Plain: draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
