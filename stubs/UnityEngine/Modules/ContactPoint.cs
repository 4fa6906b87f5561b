// Stand-in for the Unity engine API (UnityEngine.ContactPoint), headless; see README.
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider otherCollider { get; set; }
    }
}
