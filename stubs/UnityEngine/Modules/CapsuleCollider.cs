// Stand-in for the Unity engine API (UnityEngine.CapsuleCollider), headless; see README.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds()
        {
            Vector3 size = Vector3.one * (radius * 2f);
            float length = Mathf.Max(height, radius * 2f);
            if (direction == 0)
            {
                size.x = length;
            }
            else if (direction == 1)
            {
                size.y = length;
            }
            else
            {
                size.z = length;
            }
            // Non-uniform scale stretches this box on each axis, while Unity keeps the capsule
            // round.
            return TransformBounds(new Bounds(center, size));
        }
    }
}
