// Stand-in for the Unity engine API (UnityEngine.Texture), headless; see README.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
