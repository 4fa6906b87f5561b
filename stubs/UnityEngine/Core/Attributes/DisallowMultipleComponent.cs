// Stand-in for the Unity engine API (UnityEngine.DisallowMultipleComponent), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }
}
