// Stand-in for the Unity engine API (UnityEngine.SphereCollider), headless; see README.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Bounds WorldBounds()
        {
            return TransformBounds(new Bounds(center, Vector3.one * (radius * 2f)));
        }
    }
}
