/*
 * Forwards messages to Unity's Debug logging only when the static DebugLevel threshold allows
 * their kind. Errors and exceptions pass at mediumLog or above. Warnings and ordinary log lines
 * need a level strictly above mediumLog, and log lines flagged isNormal also pass at exactly
 * mediumLog. The setter is internal, so only code in the same assembly can change the threshold.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace FENRIREX
{
    public static class FENRIREXDebug
    {
        /// <summary>
        /// Compared by the enum's underlying order; until assembly code sets it, it holds the
        /// enum's zero value.
        /// </summary>
        public static DebugLogLevels DebugLevel
        {
            get;
            internal set;
        }

        public static void Log(Object message, bool isNormal = false)
        {
            // Example: at exactly mediumLog, Log(msg) is dropped but Log(msg, true) prints; above
            // mediumLog both print.
            if (DebugLevel > DebugLogLevels.mediumLog ||
                (isNormal && DebugLevel >= DebugLogLevels.mediumLog))
            {
                Debug.Log(message);
            }
        }

        /// <summary>
        /// Uses the same gate as the overload above, but isNormal has no default, and context is
        /// passed to Unity so the entry can point at that object.
        /// </summary>
        public static void Log(Object message, UnityEngine.Object context, bool isNormal)
        {
            if (DebugLevel > DebugLogLevels.mediumLog ||
                (isNormal && DebugLevel >= DebugLogLevels.mediumLog))
            {
                Debug.Log(message, context);
            }
        }

        public static void LogWarning(Object message)
        {
            if (DebugLevel > DebugLogLevels.mediumLog)
            {
                Debug.LogWarning(message);
            }
        }

        public static void LogWarning(Object message, UnityEngine.Object context)
        {
            if (DebugLevel > DebugLogLevels.mediumLog)
            {
                Debug.LogWarning(message, context);
            }
        }

        public static void LogError(Object message)
        {
            // Errors use >= rather than >, so they still print at mediumLog, where warnings are
            // suppressed.
            if (DebugLevel >= DebugLogLevels.mediumLog)
            {
                Debug.LogError(message);
            }
        }

        public static void LogError(Object message, UnityEngine.Object context)
        {
            if (DebugLevel >= DebugLogLevels.mediumLog)
            {
                Debug.LogError(message, context);
            }
        }

        public static void LogException(Exception exception)
        {
            if (DebugLevel >= DebugLogLevels.mediumLog)
            {
                Debug.LogException(exception);
            }
        }

        public static void LogException(Exception exception, UnityEngine.Object context)
        {
            if (DebugLevel >= DebugLogLevels.mediumLog)
            {
                Debug.LogException(exception, context);
            }
        }
    }
}
