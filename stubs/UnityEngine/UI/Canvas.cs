// Stand-in for the Unity engine API (UnityEngine.Canvas), headless; see README.
namespace UnityEngine
{
    /// The root of a UI tree; holds no drawing state.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
    }
}
