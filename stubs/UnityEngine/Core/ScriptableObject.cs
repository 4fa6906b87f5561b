// Stand-in for the Unity engine API (UnityEngine.ScriptableObject), headless; see README.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            FieldRules.FillBlanks(so, 0);
            Messages.InvokeOnAsset(so, "Awake");
            Messages.InvokeOnAsset(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

    }
}
