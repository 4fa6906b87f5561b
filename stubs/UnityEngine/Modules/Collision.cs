// Stand-in for the Unity engine API (UnityEngine.Collision), headless; see README.
namespace UnityEngine
{
    // What a physics engine would hand to OnCollision*; only the start's input makes one.
    public class Collision
    {
        public Collider collider { get; set; }
        public Vector3 impulse { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

        public Collision()
        {
        }

        public Collision(Collider collider)
        {
            this.collider = collider;
        }

        public GameObject gameObject
        {
            get { return collider == null ? null : collider.gameObject; }
        }
    }
}
