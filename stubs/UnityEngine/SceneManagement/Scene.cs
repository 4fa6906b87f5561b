// Stand-in for the Unity engine API (UnityEngine.SceneManagement.Scene), headless; see README.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        internal int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public int buildIndex
        {
            get { return data == null ? -1 : data.buildIndex; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public int rootCount
        {
            get { return data == null ? 0 : data.Roots().Count; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        /// <summary>
        /// Returns the roots even when the scene is not loaded, unlike Unity, which throws an
        /// ArgumentException for a scene that is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return data == null ? new GameObject[0] : data.Roots().ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (data != null)
            {
                rootGameObjects.AddRange(data.Roots());
            }
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.data == rhs.data;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.data != rhs.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).data == data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }
}
