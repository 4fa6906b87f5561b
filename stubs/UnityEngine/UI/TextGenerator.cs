// Stand-in for the Unity engine API (UnityEngine.TextGenerator), headless; see README.
namespace UnityEngine
{
    /// No text layout: answers the font size a Text would use.
    public sealed class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; internal set; }
    }
}
