// Stand-in for the Unity engine API (UnityEngine.HideInInspector), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }
}
