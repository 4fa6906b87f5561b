// Stand-in for the Unity engine API (UnityEngine.Material), headless; see README.
using System.Collections.Generic;

namespace UnityEngine
{
    // Plain: holds its shader and its property values by name; nothing is drawn.
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            foreach (KeyValuePair<string, object> pair in source.properties)
            {
                properties[pair.Key] = pair.Value;
            }
        }

        internal Material()
        {
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public bool HasProperty(string propertyName)
        {
            // True only for a name already set on this material, whereas Unity checks the
            // properties its shader declares, so a new material here answers false even for
            // properties its shader has.
            return properties.ContainsKey(propertyName);
        }

        public bool HasProperty(int nameID)
        {
            return HasProperty(Key(nameID));
        }

        public void SetColor(string propertyName, Color value)
        {
            properties[propertyName] = value;
        }

        public void SetColor(int nameID, Color value)
        {
            SetColor(Key(nameID), value);
        }

        public Color GetColor(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) && value is Color ? (Color)value : Color.white;
        }

        public Color GetColor(int nameID)
        {
            return GetColor(Key(nameID));
        }

        public void SetFloat(string propertyName, float value)
        {
            properties[propertyName] = value;
        }

        public void SetFloat(int nameID, float value)
        {
            SetFloat(Key(nameID), value);
        }

        public float GetFloat(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) && value is float ? (float)value : 0f;
        }

        public float GetFloat(int nameID)
        {
            return GetFloat(Key(nameID));
        }

        public void SetTexture(string propertyName, Texture value)
        {
            properties[propertyName] = value;
        }

        public void SetTexture(int nameID, Texture value)
        {
            SetTexture(Key(nameID), value);
        }

        public Texture GetTexture(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) ? value as Texture : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 value)
        {
            properties[propertyName + "_Offset"] = value;
        }

        public void SetTextureOffset(int nameID, Vector2 value)
        {
            SetTextureOffset(Key(nameID), value);
        }

        private static string Key(int nameID)
        {
            return Shader.IDToProperty(nameID) ?? ("#" + nameID);
        }
    }
}
