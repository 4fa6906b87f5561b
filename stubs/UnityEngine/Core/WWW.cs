// Stand-in for the Unity engine API (UnityEngine.WWW), headless; see README. Images are art, which is
// not shipped: a load finishes at once with a blank texture.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
        }

        public string url { get; private set; }

        public string error
        {
            get { return null; }
        }

        public Texture2D texture
        {
            get { return new Texture2D(2, 2); }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
