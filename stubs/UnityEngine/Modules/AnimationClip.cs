// Stand-in for the Unity engine API (UnityEngine.AnimationClip), headless; see README.
namespace UnityEngine
{
    // Plain: a named clip with a length; no curves are sampled.
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
