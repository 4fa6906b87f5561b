// Stand-in for the Unity engine API (UnityEngine.UI.GraphicRaycaster), headless; see README.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// Holds its enabled state; raycasts find nothing headless.
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
