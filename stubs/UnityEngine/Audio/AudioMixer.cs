// Stand-in for the Unity engine API (UnityEngine.Audio.AudioMixer), headless; see README.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    // Plain: exposed parameters hold the values set by name; GetFloat answers what SetFloat stored.
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            if (name != null && parameters.TryGetValue(name, out value))
            {
                return true;
            }
            value = 0f;
            return false;
        }
    }
}
