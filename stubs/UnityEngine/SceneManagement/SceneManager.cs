// Stand-in for the Unity engine API (UnityEngine.SceneManagement.SceneManager): scenes built by registered builders; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private sealed class Pending
        {
            internal string name;
            internal LoadSceneMode mode;
            internal SceneData unload;
            internal AsyncOperation op;
        }

        /// <summary>
        /// A name loads only if an Action is registered here, and the scene is made by running that
        /// Action, unlike Unity, which loads scenes from the build settings or asset bundles.
        /// </summary>
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> buildOrder = new List<string>();
        private static readonly List<Pending> pending = new List<Pending>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene> sceneUnloaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        internal static void Reset()
        {
            pending.Clear();
        }

        public static int sceneCount
        {
            get { return SceneData.loaded.Count; }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(SceneData.active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
            {
                return false;
            }
            SetActive(scene.data);
            return true;
        }

        private static void SetActive(SceneData data)
        {
            SceneData old = SceneData.active;
            if (old == data)
            {
                return;
            }
            SceneData.active = data;
            Raise(activeSceneChanged, old, data);
        }

        private static void Raise(Action<Scene, Scene> handler, SceneData from, SceneData to)
        {
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(new Scene(from), new Scene(to));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(SceneData.loaded[index]);
        }

        /// <summary>
        /// Matches the exact name only, unlike Unity, which also accepts a scene's path.
        /// </summary>
        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in SceneData.loaded)
            {
                if (s.name == name)
                {
                    return new Scene(s);
                }
            }
            return new Scene(null);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Enqueue(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Enqueue(sceneName, mode);
        }

        private static AsyncOperation Enqueue(string sceneName, LoadSceneMode mode)
        {
            if (sceneName == null || !builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            Pending p = new Pending();
            p.name = sceneName;
            p.mode = mode;
            p.op = new AsyncOperation();
            pending.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Lets the only loaded scene be unloaded, unlike Unity, which refuses to unload the
            // last loaded scene.
            if (scene.data == null || !scene.data.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            Pending p = new Pending();
            p.unload = scene.data;
            p.op = new AsyncOperation();
            pending.Add(p);
            return p.op;
        }

        /// Runs the scene loads and unloads asked for up to now (end of frame).
        internal static void ProcessPending()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.unload != null)
                {
                    pending.Remove(p);
                    if (p.unload.isLoaded)
                    {
                        Unload(p.unload);
                    }
                    p.op.Finish();
                    continue;
                }
                if (!p.op.allowSceneActivation)
                {
                    p.op.progressValue = 0.9f;
                    continue;
                }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op.Finish();
            }
        }

        private static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.Roots())
            {
                Lifecycle.DestroyNow(root);
            }
            scene.isLoaded = false;
            SceneData.loaded.Remove(scene);
            if (SceneData.active == scene)
            {
                SceneData.active = SceneData.loaded.Count > 0 ? SceneData.loaded[0] : null;
            }
            Action<Scene> handler = sceneUnloaded;
            if (handler != null)
            {
                try
                {
                    handler(new Scene(scene));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            Action build = builders[name];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in SceneData.loaded.ToArray())
                {
                    Unload(s);
                }
            }
            SceneData scene = new SceneData(name, buildOrder.IndexOf(name));
            scene.isLoaded = true;
            SceneData.loaded.Add(scene);
            SceneData previousActive = SceneData.active;
            if (mode == LoadSceneMode.Single || SceneData.active == null)
            {
                SceneData.active = scene;
            }
            SceneData previousBuilding = Lifecycle.buildingScene;
            Lifecycle.buildingScene = scene;
            Lifecycle.Suspend();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Lifecycle.FillDeferredPlaceholders();
                Lifecycle.buildingScene = previousBuilding;
                Lifecycle.suspendedRoots.InsertRange(0, scene.Roots());
                Lifecycle.Resume();
            }
            Action<Scene, LoadSceneMode> loaded = sceneLoaded;
            if (loaded != null)
            {
                try
                {
                    loaded(new Scene(scene), mode);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if (previousActive != SceneData.active)
            {
                Raise(activeSceneChanged, previousActive, SceneData.active);
            }
        }
    }
}
