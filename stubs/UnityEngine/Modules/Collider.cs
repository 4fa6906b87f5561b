// Stand-in for the Unity engine API (UnityEngine.Collider), headless; see README.
namespace UnityEngine
{
    // Plain: holds its settings; nothing is ever hit.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            // Disabled colliders and inactive objects still give full bounds here, unlike Unity,
            // which answers an empty box for them.
            get { return WorldBounds(); }
        }

        internal virtual Bounds WorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        internal Bounds TransformBounds(Bounds local)
        {
            Vector3 min = local.min;
            Vector3 max = local.max;
            Bounds result = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(transform.TransformPoint(corner));
            }
            return result;
        }
    }
}
