// Stand-in for the Unity engine's object bookkeeping and message order (internal), headless; see README.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> suspendedRoots = new List<GameObject>();
        internal static int suspendDepth;
        internal static int assetDepth;
        internal static SceneData buildingScene;
        private static int placeholderDepth;
        private static readonly List<Component> deferredFill = new List<Component>();

        internal static void Clear()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                MarkDestroyed(go);
            }
            gameObjects.Clear();
            behaviours.Clear();
            suspendedRoots.Clear();
            suspendDepth = 0;
            assetDepth = 0;
            buildingScene = null;
            placeholderDepth = 0;
            deferredFill.Clear();
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static void RegisterNewGameObject(GameObject go)
        {
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            go.sceneData = buildingScene ?? SceneData.ForNewObjects();
            gameObjects.Add(go);
        }

        internal static void Suspend()
        {
            suspendDepth++;
        }

        internal static void Resume()
        {
            suspendDepth--;
            if (suspendDepth > 0)
            {
                return;
            }
            suspendDepth = 0;
            while (suspendedRoots.Count > 0)
            {
                GameObject[] roots = suspendedRoots.ToArray();
                suspendedRoots.Clear();
                foreach (GameObject go in roots)
                {
                    if (Object.IsAlive(go))
                    {
                        RefreshTree(go);
                    }
                }
            }
        }

        private static bool IsLive(GameObject go)
        {
            return Object.IsAlive(go) && !go.isAsset && go.sceneData != null;
        }

        internal static void Refresh(GameObject go)
        {
            if (!IsLive(go))
            {
                return;
            }
            if (suspendDepth > 0)
            {
                suspendedRoots.Add(go);
                return;
            }
            RefreshTree(go);
        }

        private static void RefreshTree(GameObject go)
        {
            if (!IsLive(go))
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    RefreshMonoBehaviour(mb);
                }
            }
            if (!active)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                RefreshTree(child.owner);
            }
        }

        private static void RefreshMonoBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.owner;
            if (go.activeInHierarchy)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    behaviours.Add(mb);
                    Messages.Invoke(mb, "Awake");
                }
                if (mb.enabledValue && !mb.enabledState && !mb.destroyed && go.activeInHierarchy)
                {
                    mb.enabledState = true;
                    Messages.Invoke(mb, "OnEnable");
                }
                else if (!mb.enabledValue && mb.enabledState)
                {
                    mb.enabledState = false;
                    Messages.Invoke(mb, "OnDisable");
                }
            }
            else if (mb.enabledState)
            {
                mb.enabledState = false;
                Messages.Invoke(mb, "OnDisable");
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !IsLive(mb.owner) || mb.destroyed)
            {
                return;
            }
            if (suspendDepth > 0)
            {
                suspendedRoots.Add(mb.owner);
                return;
            }
            if (mb.awoken || mb.owner.activeInHierarchy)
            {
                RefreshMonoBehaviour(mb);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || type == null)
            {
                return null;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            if (type == typeof(Transform))
            {
                return go.transformComponent;
            }
            if (type == typeof(RectTransform))
            {
                return MakeRectTransform(go);
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(type) != null)
            {
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.owner = go;
            go.components.Add(c);
            if (buildingScene != null && suspendDepth > 0 && placeholderDepth == 0 && !go.isAsset)
            {
                // In a scene build the builder may still wire the field; placeholders come after it, before Awake.
                deferredFill.Add(c);
            }
            else if (assetDepth == 0 || placeholderDepth > 0)
            {
                // A prefab's own components get theirs once its file has set their fields (Resources.BuildPrefab).
                FillPlaceholders(c);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && IsLive(go))
            {
                if (suspendDepth > 0)
                {
                    suspendedRoots.Add(go);
                }
                else if (go.activeInHierarchy)
                {
                    RefreshMonoBehaviour(mb);
                }
            }
            return c;
        }

        internal static RectTransform MakeRectTransform(GameObject go)
        {
            RectTransform existing = go.transformComponent as RectTransform;
            if (existing != null)
            {
                return existing;
            }
            Transform old = go.transformComponent;
            RectTransform rt = new RectTransform();
            rt.owner = go;
            rt.localPositionValue = old.localPositionValue;
            rt.localRotationValue = old.localRotationValue;
            rt.localScaleValue = old.localScaleValue;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                int i = old.parentTransform.children.IndexOf(old);
                old.parentTransform.children[i] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rt;
                rt.children.Add(child);
            }
            old.children.Clear();
            int index = go.components.IndexOf(old);
            go.components[index] = rt;
            go.transformComponent = rt;
            old.destroyed = true;
            return rt;
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            t.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
                SetSceneOfTree(t.owner, newParent.owner.sceneData, newParent.owner.isAsset);
            }
        }

        internal static void SetSceneOfTree(GameObject go, SceneData scene, bool asset)
        {
            if (go.isAsset != asset)
            {
                if (asset)
                {
                    gameObjects.Remove(go);
                }
                else
                {
                    gameObjects.Add(go);
                }
                go.isAsset = asset;
            }
            go.sceneData = scene;
            foreach (Transform child in go.transformComponent.children)
            {
                SetSceneOfTree(child.owner, scene, asset);
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string path = name;
            bool rooted = path.StartsWith("/");
            if (rooted)
            {
                path = path.Substring(1);
            }
            string[] parts = path.Split('/');
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transformComponent;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.parentTransform;
                    if (t == null || t.owner.name != parts[i])
                    {
                        ok = false;
                        break;
                    }
                }
                if (ok && rooted && t.parentTransform != null)
                {
                    ok = false;
                }
                if (ok)
                {
                    return go;
                }
            }
            return null;
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> list = new List<GameObject>();
            AddSubtree(go, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                AddSubtree(child.owner, list);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.enabledState)
                    {
                        mb.enabledState = false;
                        Messages.Invoke(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Messages.Invoke(mb, "OnDestroy");
                    }
                    Coroutines.StopAll(mb);
                }
                c.destroyed = true;
                if (c.owner != null)
                {
                    c.owner.components.Remove(c);
                }
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = Subtree(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabledState && !mb.destroyed)
                    {
                        mb.enabledState = false;
                        Messages.Invoke(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed)
                    {
                        Messages.Invoke(mb, "OnDestroy");
                    }
                    if (mb != null)
                    {
                        Coroutines.StopAll(mb);
                    }
                }
            }
            foreach (GameObject g in Subtree(go))
            {
                MarkDestroyed(g);
            }
            Transform t = go.transformComponent;
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
        }

        private static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
            {
                c.destroyed = true;
            }
            gameObjects.Remove(g);
        }

        internal static void PruneBehaviours()
        {
            behaviours.RemoveAll(b => b.destroyed);
        }

        /// Gives the components added during a scene build their placeholders, once the builder has returned.
        internal static void FillDeferredPlaceholders()
        {
            Component[] pending = deferredFill.ToArray();
            deferredFill.Clear();
            foreach (Component c in pending)
            {
                if (!c.destroyed)
                {
                    FillPlaceholders(c);
                }
            }
        }

        /// <summary>
        /// Unity leaves an unassigned serialized reference null, but here each such field gets an
        /// object: a field of an Object type takes what MakePlaceholder supplies, and a null field
        /// of any other type takes FieldRules.BlankValue. A field that already holds an Object is
        /// kept even if that object was destroyed, because the test is a type check and not Unity's
        /// null check.
        /// </summary>
        internal static void FillPlaceholders(Component c)
        {
            // The cap of 4 bounds how deep placeholders can nest inside placeholders. While
            // placeholderDepth is above zero, AddComponent fills a new component at once, so a
            // placeholder's own component is filled inside this call. Past four levels, fields
            // stay as they are.
            if (FieldRules.IsStubType(c.GetType()) || placeholderDepth >= 4)
            {
                return;
            }
            placeholderDepth++;
            try
            {
                foreach (FieldInfo f in FieldRules.SerializedFields(c.GetType()))
                {
                    if (FieldRules.IsStubType(f.DeclaringType))
                    {
                        continue;
                    }
                    object value = f.GetValue(c);
                    if (value is Object)
                    {
                        continue;
                    }
                    if (typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        Object placeholder;
                        try
                        {
                            placeholder = MakePlaceholder(c, f);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e.InnerException ?? e);
                            continue;
                        }
                        if (placeholder != null)
                        {
                            f.SetValue(c, placeholder);
                        }
                    }
                    else if (value == null)
                    {
                        object blank = FieldRules.BlankValue(f.FieldType, 0);
                        if (blank != null)
                        {
                            f.SetValue(c, blank);
                        }
                    }
                }
            }
            finally
            {
                placeholderDepth--;
            }
        }

        /// <summary>
        /// For a component field, the code first looks for a live component of exactly that type,
        /// not a subclass and never the owner itself. It searches the owner's root hierarchy first,
        /// then every registered non-asset object. Stub-defined component types skip that search.
        /// Only when nothing is found is a new child created under the owner, so a field named
        /// target of a script type that no live object carries becomes a child GameObject named
        /// target holding a new component of that type.
        /// </summary>
        private static Object MakePlaceholder(Component owner, FieldInfo f)
        {
            Type type = f.FieldType;
            if (type.IsAbstract)
            {
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type) && !FieldRules.IsStubType(type))
            {
                foreach (GameObject go in Subtree(owner.owner.transformComponent.root.owner))
                {
                    foreach (Component existing in go.components)
                    {
                        if (existing.GetType() == type && !existing.destroyed && !ReferenceEquals(existing, owner))
                        {
                            return existing;
                        }
                    }
                }
                foreach (GameObject go in gameObjects)
                {
                    if (go.destroyed)
                    {
                        continue;
                    }
                    foreach (Component existing in go.components)
                    {
                        if (existing.GetType() == type && !existing.destroyed && !ReferenceEquals(existing, owner))
                        {
                            return existing;
                        }
                    }
                }
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // The child gets a RectTransform when the owner has one, which keeps a UI
                // hierarchy all-RectTransform, or when the field itself asks for one.
                bool rect = owner.owner.transformComponent is RectTransform || type == typeof(RectTransform);
                GameObject child = rect ? new GameObject(f.Name, typeof(RectTransform)) : new GameObject(f.Name);
                Reparent(child.transformComponent, owner.owner.transformComponent);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    return child.transformComponent;
                }
                Component added = child.GetComponent(type) ?? AddComponent(child, type);
                return added;
            }
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // A scene wires the project's one asset of that type, where it ships one; else none.
                return Resources.Load("ScriptableObjects/" + type.Name, type);
            }
            else
            {
                try
                {
                    // A type that FieldRules.NewInstance cannot build gives null, and
                    // FillPlaceholders then leaves the field unassigned.
                    asset = (Object)FieldRules.NewInstance(type);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            if (asset != null)
            {
                asset.name = f.Name;
            }
            return asset;
        }
    }
}
