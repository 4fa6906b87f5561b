// Stand-in for the Unity engine API (UnityEngine.MeshFilter), headless; see README.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Unity hands out an instance of the shared mesh here; the stand-in hands out the mesh itself.
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }
}
