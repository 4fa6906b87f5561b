// Stand-in for the Unity engine API (UnityEngine.AudioListener), headless; see README.
namespace UnityEngine
{
    // Plain: holds the global volume and pause flag; there is no audio output.
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
