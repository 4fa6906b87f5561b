// Stand-in for the Unity engine API (UnityEngine.MeshRenderer), headless; see README.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Mesh BoundsMesh()
        {
            MeshFilter filter = gameObject == null ? null : gameObject.GetComponent<MeshFilter>();
            return filter == null ? null : filter.sharedMesh;
        }
    }
}
