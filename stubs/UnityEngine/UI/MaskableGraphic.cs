// Stand-in for the Unity engine API (UnityEngine.UI.MaskableGraphic), headless; see README.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
