// Stand-in for the Unity engine API (UnityEngine.LayerMask), headless; see README.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Fixed names here; Unity reads the project's layer settings.
        /// </summary>
        private static readonly string[] layerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Character", "Ride", "Track", "Obstacle", "Destructible", "Ghost"
        };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(layerNames, layerName);
        }
    }
}
