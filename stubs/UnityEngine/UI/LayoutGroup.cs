// Stand-in for the Unity engine API (UnityEngine.UI.LayoutGroup), headless; see README.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// No layout is solved; children keep the positions they are given.
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }
}
