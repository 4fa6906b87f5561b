// Stand-in for the Unity engine API (UnityEngine.ColorUsageAttribute), headless; see README.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ColorUsageAttribute : PropertyAttribute
    {
        /// <summary>
        /// This stub drops every argument; Unity keeps them in readonly fields such as showAlpha
        /// and hdr.
        /// </summary>
        public ColorUsageAttribute(bool showAlpha)
        {
        }

        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
        }

        public ColorUsageAttribute(bool showAlpha, bool hdr, float minBrightness, float maxBrightness, float minExposureValue, float maxExposureValue)
        {
        }
    }
}
