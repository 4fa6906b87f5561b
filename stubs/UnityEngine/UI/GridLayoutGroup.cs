// Stand-in for the Unity engine API (UnityEngine.UI.GridLayoutGroup), headless; see README.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
    }
}
