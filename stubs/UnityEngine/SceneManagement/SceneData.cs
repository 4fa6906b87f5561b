// Stand-in for the Unity engine's loaded-scene record (internal), headless; see README.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        private static int nextHandle = 1;
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;
        private static SceneData dontDestroyOnLoad;

        internal readonly int handle;
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            handle = nextHandle++;
            this.name = name;
            this.buildIndex = buildIndex;
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (dontDestroyOnLoad == null)
                {
                    dontDestroyOnLoad = new SceneData("DontDestroyOnLoad", -1);
                    dontDestroyOnLoad.isLoaded = true;
                }
                return dontDestroyOnLoad;
            }
        }

        /// The scene a GameObject made at run time goes to: the active one (an untitled one if none is loaded).
        internal static SceneData ForNewObjects()
        {
            if (active == null)
            {
                active = new SceneData("Untitled", -1);
                active.isLoaded = true;
                loaded.Add(active);
            }
            return active;
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = null;
            dontDestroyOnLoad = null;
        }

        internal List<GameObject> Roots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Lifecycle.gameObjects)
            {
                if (go.sceneData == this && !go.destroyed && go.transform.parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }
    }
}
