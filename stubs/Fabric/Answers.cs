// Stand-in for Fabric Answers (Fabric.Answers.Answers): custom events are written to the log.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Fabric.Answers
{
    public static class Answers
    {
        /// <summary>
        /// Only writes to the local log, whereas the real LogCustom sends the event to Answers.
        /// </summary>
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            StringBuilder text = new StringBuilder("Answers event: " + eventName);
            if (customAttributes != null)
            {
                foreach (KeyValuePair<string, object> pair in customAttributes)
                {
                    text.Append(", ").Append(pair.Key).Append('=').Append(pair.Value);
                }
            }
            Debug.Log(text.ToString());
        }
    }
}
