// Stand-in for the audio toolkit's AudioObject: a played sound that holds its values and plays nothing.
public class AudioObject
{
    public AudioObject(string audioID)
    {
        this.audioID = audioID;
        volume = 1f;
        pitch = 1f;
    }

    public string audioID { get; private set; }

    public float volume { get; set; }

    public float pitch { get; set; }

    /// <summary>True for a sound that was played (as a live Unity object tests true).</summary>
    public static implicit operator bool(AudioObject audioObject)
    {
        return audioObject != null;
    }
}
