// Stand-in for the Unity engine API (UnityEngine.PropertyAttribute), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
    }
}
