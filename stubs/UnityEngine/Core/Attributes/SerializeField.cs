// Stand-in for the Unity engine API (UnityEngine.SerializeField), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
