// Stand-in for the Unity engine API (UnityEngine.Touch), headless; see README.
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }
    }
}
