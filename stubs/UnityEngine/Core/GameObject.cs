// Stand-in for the Unity engine API (UnityEngine.GameObject), headless; see README.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal SceneData sceneData;
        internal bool isAsset;
        private string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t == typeof(RectTransform))
                    {
                        rect = true;
                    }
                }
            }
            transformComponent = rect ? new RectTransform() : new Transform();
            transformComponent.owner = this;
            this.components.Add(transformComponent);
            Lifecycle.RegisterNewGameObject(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != typeof(Transform) && t != typeof(RectTransform))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// The stub accepts and stores any int as the layer, unlike Unity, which only takes layers
        /// 0 to 31 and logs an error for any other value.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string can be set as the tag here, including a tag that is not defined, unlike
        /// Unity, which throws a UnityException when the tag is missing from the tag list.
        /// </summary>
        public string tag
        {
            get { return tagValue; }
            set { tagValue = value; }
        }

        /// <summary>
        /// This is only a plain string comparison, so an undefined tag simply gives false, while
        /// Unity reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t)
        {
            return tagValue == t;
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive in this stub, unlike Unity, which throws a
                // MissingReferenceException when a destroyed GameObject is accessed.
                if (destroyed)
                {
                    return false;
                }
                Transform t = transformComponent;
                while (t != null)
                {
                    if (!t.owner.activeSelfValue)
                    {
                        return false;
                    }
                    t = t.parentTransform;
                }
                return true;
            }
        }

        public bool isStatic { get; set; }

        public Scene scene
        {
            get { return new Scene(sceneData); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            activeSelfValue = value;
            Lifecycle.Refresh(this);
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Lifecycle.AddComponent(this, typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (IsAlive(c) && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            object c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in components)
            {
                if (IsAlive(c) && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents<T>(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components)
            {
                if (IsAlive(c) && c is T)
                {
                    results.Add((T)(object)c);
                }
            }
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> results, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (IsAlive(c) && type.IsInstanceOfType(c))
                {
                    results.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in transformComponent.children.ToArray())
            {
                child.owner.CollectInChildren(type, includeInactive, results, firstOnly);
                if (firstOnly && results.Count > 0)
                {
                    return;
                }
            }
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)c;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, false);
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> results = new List<T>();
            GetComponentsInChildren<T>(includeInactive, results);
            return results.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren<T>(false, results);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            foreach (Component c in list)
            {
                results.Add((T)(object)c);
            }
        }

        public Component GetComponentInParent(Type type)
        {
            Transform t = transformComponent;
            while (t != null)
            {
                if (t.owner.activeInHierarchy)
                {
                    Component c = t.owner.GetComponent(type);
                    if (c != null)
                    {
                        return c;
                    }
                }
                t = t.parentTransform;
            }
            return null;
        }

        public T GetComponentInParent<T>()
        {
            object c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)c;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Transform t = transformComponent;
            while (t != null)
            {
                if (includeInactive || t.owner.activeInHierarchy)
                {
                    foreach (Component c in t.owner.components)
                    {
                        if (IsAlive(c) && c is T)
                        {
                            list.Add((T)(object)c);
                        }
                    }
                }
                t = t.parentTransform;
            }
            return list.ToArray();
        }

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            Transform t = transformComponent;
            while (t != null)
            {
                any |= Messages.Send(t.owner, methodName, value, value != null, SendMessageOptions.DontRequireReceiver);
                t = t.parentTransform;
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(this, all);
            bool any = false;
            foreach (GameObject go in all)
            {
                any |= Messages.Send(go, methodName, parameter, parameter != null, SendMessageOptions.DontRequireReceiver);
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                Collect(child.owner, list);
            }
        }

        public static GameObject Find(string name)
        {
            return Lifecycle.FindGameObject(name);
        }

        /// <summary>
        /// An undefined tag gives null here, unlike Unity, which throws a UnityException for a tag
        /// that is not defined; FindGameObjectsWithTag below likewise returns an empty array where
        /// Unity throws.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Lifecycle.LiveGameObjects())
            {
                if (go.activeInHierarchy && go.tagValue == tag)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }
}
