// Stand-in for the Unity engine API (UnityEngine.Resources): reads the Resources folder copied beside the build; see README.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        /// <summary>
        /// Unity also imports other text files, such as .xml, .csv and .html, as TextAssets; here
        /// only these three extensions are ever found.
        /// </summary>
        private static readonly string[] textExtensions = { ".json", ".txt", ".bytes" };

        internal static void ResetCache()
        {
            cache.Clear();
        }

        /// `Resources/` beside the build; `001_Assets/Resources/` there when the copy kept the source path.
        private static string Root
        {
            get
            {
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                if (!Directory.Exists(root))
                {
                    string kept = Path.Combine(AppContext.BaseDirectory, "001_Assets", "Resources");
                    if (Directory.Exists(kept))
                    {
                        return kept;
                    }
                }
                return root;
            }
        }

        private static string FindFile(string path, string[] extensions)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file))
                {
                    return file;
                }
            }
            return null;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
            {
                return null;
            }
            string key = systemTypeInstance.FullName + "|" + path;
            Object cached;
            if (cache.TryGetValue(key, out cached) && Object.IsAlive(cached))
            {
                return cached;
            }
            Object loaded = LoadUncached(path, systemTypeInstance);
            if (loaded != null)
            {
                cache[key] = loaded;
            }
            return loaded;
        }

        private static Object LoadUncached(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                return LoadText(path);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab == null || type == typeof(GameObject))
                {
                    return prefab;
                }
                return prefab.GetComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path, new[] { ".json" });
                if (file == null || type.IsAbstract)
                {
                    return null;
                }
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                string text = File.ReadAllText(file);
                JsonUtility.FromJsonOverwrite(text, so);
                LoadAssetReferences(JObject.Parse(text), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type == typeof(Object))
            {
                string file = FindFile(path, textExtensions);
                if (file == null)
                {
                    return null;
                }
                if (file.EndsWith(".json") && IsPrefabJson(File.ReadAllText(file)))
                {
                    return LoadPrefab(path);
                }
                Type script = file.EndsWith(".json") ? ScriptType(File.ReadAllText(file)) : null;
                if (script != null)
                {
                    return Load(path, script);
                }
                return LoadText(path);
            }
            // Any other type gets a blank object even when no file exists at the path, while Unity
            // returns null for a missing asset.
            return ArtPlaceholder(path, type);
        }

        private static TextAsset LoadText(string path)
        {
            string file = FindFile(path, textExtensions);
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileName(path);
            return asset;
        }

        /// A ScriptableObject file loaded without a type names its class in "m_Script".
        private static Type ScriptType(string json)
        {
            try
            {
                string name = (string)JObject.Parse(json)["m_Script"];
                Type type = name == null ? null : TypeLookup.Find(name);
                return type != null && typeof(ScriptableObject).IsAssignableFrom(type) ? type : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// A field that refers to another asset holds that asset's Resources path in the file; one that
        /// refers to a component of the same prefab holds "#" and that component's type.
        private static void LoadAssetReferences(JObject json, object target)
        {
            foreach (var field in FieldRules.SerializedFields(target.GetType()))
            {
                JToken value = json[field.Name];
                if (value != null && value.Type == JTokenType.String && typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    string text = (string)value;
                    Component owner = target as Component;
                    field.SetValue(target, text.StartsWith("#") && owner != null
                        ? owner.transform.root.gameObject.GetComponentInChildren(TypeLookup.Find(text.Substring(1)), true)
                        : Load(text, field.FieldType));
                }
            }
        }

        private static bool IsPrefabJson(string json)
        {
            try
            {
                JObject o = JObject.Parse(json);
                return o["components"] != null || o["children"] != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// Art is not shipped: a blank object of the asked type, named after the path's last part.
        private static Object ArtPlaceholder(string path, Type type)
        {
            Type t = type;
            if (t.IsAbstract)
            {
                Type texture2D = TypeLookup.Find("UnityEngine.Texture2D");
                if (texture2D != null && t.IsAssignableFrom(texture2D))
                {
                    t = texture2D;
                }
                else
                {
                    return null;
                }
            }
            Object art;
            try
            {
                art = (Object)FieldRules.NewInstance(t);
            }
            catch (Exception)
            {
                return null;
            }
            art.name = Path.GetFileName(path);
            return art;
        }

        private static GameObject LoadPrefab(string path)
        {
            string file = FindFile(path, new[] { ".json" });
            if (file == null)
            {
                return null;
            }
            JObject json = JObject.Parse(File.ReadAllText(file));
            Lifecycle.assetDepth++;
            try
            {
                GameObject root = BuildPrefab(json, null);
                if (string.IsNullOrEmpty((string)json["name"]))
                {
                    root.name = Path.GetFileName(path);
                }
                return root;
            }
            finally
            {
                Lifecycle.assetDepth--;
            }
        }

        private static GameObject BuildPrefab(JObject json, GameObject parent)
        {
            JArray components = json["components"] as JArray;
            bool rect = false;
            if (components != null)
            {
                foreach (JToken c in components)
                {
                    string typeName = (string)c["type"];
                    if (typeName == "RectTransform" || typeName == "UnityEngine.RectTransform")
                    {
                        rect = true;
                    }
                }
            }
            string name = (string)json["name"] ?? "";
            GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            JToken active = json["active"];
            if (active != null)
            {
                go.activeSelfValue = (bool)active;
            }
            if (parent != null)
            {
                Lifecycle.Reparent(go.transformComponent, parent.transformComponent);
            }
            if (components != null)
            {
                foreach (JToken c in components)
                {
                    string typeName = (string)c["type"];
                    Type type = TypeLookup.Find(typeName);
                    if (type == null)
                    {
                        Debug.LogError("Prefab component type not found: " + typeName);
                        continue;
                    }
                    Component component = go.GetComponent(type);
                    if (component == null || !(component is Transform))
                    {
                        component = go.AddComponent(type);
                    }
                    JToken fields = c["fields"];
                    if (component != null && fields != null)
                    {
                        JsonUtility.FromJsonOverwrite(fields.ToString(), component);
                        LoadAssetReferences((JObject)fields, component);
                    }
                }
                foreach (Component component in new List<Component>(go.components))
                {
                    Lifecycle.FillPlaceholders(component);
                }
            }
            JArray children = json["children"] as JArray;
            if (children != null)
            {
                foreach (JToken child in children)
                {
                    BuildPrefab((JObject)child, go);
                }
            }
            return go;
        }

        /// Everything of that type in the folder and its subfolders, as Unity's.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> result = new List<T>();
            string dir = Path.Combine(Root, path);
            if (Directory.Exists(dir))
            {
                List<string> names = new List<string>();
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (Array.IndexOf(textExtensions, Path.GetExtension(file)) >= 0)
                    {
                        string relative = Path.GetRelativePath(Root, file).Replace(Path.DirectorySeparatorChar, '/');
                        string n = relative.Substring(0, relative.Length - Path.GetExtension(file).Length);
                        if (!names.Contains(n))
                        {
                            names.Add(n);
                        }
                    }
                }
                names.Sort(StringComparer.Ordinal);
                foreach (string n in names)
                {
                    T asset = Load(n, typeof(T)) as T;
                    if (asset != null)
                    {
                        result.Add(asset);
                    }
                }
            }
            return result.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The asset is loaded during this call rather than in the background as in Unity, so
            // it is already set on the returned request.
            request.loaded = Load(path, type);
            Engine.AddPendingOp(request);
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only the cache entry is dropped and nothing is freed, unlike Unity, which unloads
            // the asset from memory.
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(cache))
            {
                if (ReferenceEquals(pair.Value, assetToUnload))
                {
                    cache.Remove(pair.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is freed here; the operation is only queued, unlike Unity, which unloads
            // every asset no longer referenced.
            AsyncOperation op = new AsyncOperation();
            Engine.AddPendingOp(op);
            return op;
        }
    }
}
