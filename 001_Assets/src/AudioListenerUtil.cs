/*
 * Keeps one static AudioListener reference, set in Awake from this object or found with
 * FindObjectOfType when it is empty or destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
public class AudioListenerUtil : MonoBehaviour
{
    private static AudioListener audioListener = null;

    private void Awake()
    {
        audioListener = GetComponent<AudioListener>();
    }

    public static AudioListener Get()
    {
        if (audioListener == null)
        {
            audioListener = UnityEngine.Object.FindObjectOfType<AudioListener>();
        }

        return audioListener;
    }
}
