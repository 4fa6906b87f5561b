// Stand-in for the Unity engine API (UnityEngine.ResourceRequest), headless; see README.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset
        {
            get { return loaded; }
        }
    }
}
