// Stand-in for the Unity engine API (UnityEngine.UI.IMeshModifier), headless; see README.
namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }
}
