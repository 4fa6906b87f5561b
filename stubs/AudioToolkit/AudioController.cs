// Stand-in for the audio toolkit's AudioController: plain, plays nothing; keeps which music is on.
using UnityEngine;

/// <summary>
/// Play answers an AudioObject for the sound id (a sound effect ends at once). The music started
/// by PlayMusic counts as playing until StopMusic.
/// </summary>
public class AudioController : SingletonMonoBehaviour<AudioController>
{
    private static AudioObject currentMusic;

    public static AudioObject Play(string audioID)
    {
        return new AudioObject(audioID);
    }

    public static AudioObject Play(string audioID, Transform parentObj)
    {
        return new AudioObject(audioID);
    }

    public static AudioObject PlayMusic(string audioID)
    {
        currentMusic = new AudioObject(audioID);
        return currentMusic;
    }

    public static bool StopMusic()
    {
        bool wasPlaying = currentMusic != null;
        currentMusic = null;
        return wasPlaying;
    }

    public static bool StopMusic(float fadeOut)
    {
        return StopMusic();
    }

    public static bool IsPlaying(string audioID)
    {
        return currentMusic != null && currentMusic.audioID == audioID;
    }
}
