// Stand-in for the Unity engine API (UnityEngine.Shader), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plain: global values are held by property id; nothing is compiled or drawn.
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();
        private static readonly List<string> propertyNames = new List<string>();
        private static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        public int maximumLOD { get; set; } = int.MaxValue;

        public static Shader Find(string name)
        {
            // Any name gives a new shader and never null, and each call gives a different object,
            // whereas Unity returns null for a shader it cannot find.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
            {
                id = propertyNames.Count + 1;
                propertyIds[name] = id;
                propertyNames.Add(name);
            }
            return id;
        }

        internal static string IDToProperty(int id)
        {
            return id >= 1 && id <= propertyNames.Count ? propertyNames[id - 1] : null;
        }

        public static void SetGlobalVector(int nameID, Vector4 value)
        {
            globals[nameID] = value;
        }

        public static void SetGlobalVector(string name, Vector4 value)
        {
            globals[PropertyToID(name)] = value;
        }

        public static Vector4 GetGlobalVector(int nameID)
        {
            object value;
            return globals.TryGetValue(nameID, out value) && value is Vector4 ? (Vector4)value : Vector4.zero;
        }

        public static void SetGlobalColor(int nameID, Color value)
        {
            globals[nameID] = value;
        }

        public static Color GetGlobalColor(int nameID)
        {
            object value;
            return globals.TryGetValue(nameID, out value) && value is Color ? (Color)value : default(Color);
        }

        public static void SetGlobalFloat(int nameID, float value)
        {
            globals[nameID] = value;
        }

        public static float GetGlobalFloat(int nameID)
        {
            object value;
            return globals.TryGetValue(nameID, out value) && value is float ? (float)value : 0f;
        }

        public static void SetGlobalTexture(int nameID, Texture value)
        {
            globals[nameID] = value;
        }

        public static Texture GetGlobalTexture(int nameID)
        {
            object value;
            return globals.TryGetValue(nameID, out value) ? value as Texture : null;
        }
    }
}
