// Stand-in for the Unity engine API (UnityEngine.MeshCollider), headless; see README.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null)
            {
                return base.WorldBounds();
            }
            return TransformBounds(sharedMesh.bounds);
        }
    }
}
