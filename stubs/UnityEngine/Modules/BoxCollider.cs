// Stand-in for the Unity engine API (UnityEngine.BoxCollider), headless; see README.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds()
        {
            return TransformBounds(new Bounds(center, size));
        }
    }
}
