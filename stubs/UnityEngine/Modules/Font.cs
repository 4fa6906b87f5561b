// Stand-in for the Unity engine API (UnityEngine.Font), headless; see README.
namespace UnityEngine
{
    // Plain: a named font; no glyphs are rasterized.
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; }

        public static string[] GetOSInstalledFontNames()
        {
            return new string[0];
        }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size)
        {
            Font font = new Font(fontname);
            font.fontSize = size;
            return font;
        }
    }
}
