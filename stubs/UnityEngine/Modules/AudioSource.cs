// Stand-in for the Unity engine API (UnityEngine.AudioSource), headless; see README.
namespace UnityEngine
{
    // Plain: holds its settings; a clip plays out at once (isPlaying is false after Play).
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        public bool isPlaying
        {
            get { return false; }
        }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }
    }
}
