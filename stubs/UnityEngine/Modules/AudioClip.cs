// Stand-in for the Unity engine API (UnityEngine.AudioClip), headless; see README.
namespace UnityEngine
{
    // Plain: no samples are shipped; a clip is silent and takes no time.
    public class AudioClip : Object
    {
        public float length
        {
            get { return 0f; }
        }
    }
}
