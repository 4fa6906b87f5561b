// Stand-in for the Unity engine API (UnityEngine.ExecuteInEditMode), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
