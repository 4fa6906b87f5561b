// Stand-in for the Unity engine API (UnityEngine.UI.LayoutRebuilder), headless; see README.
namespace UnityEngine.UI
{
    /// No layout is solved, so a rebuild request does nothing.
    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}
