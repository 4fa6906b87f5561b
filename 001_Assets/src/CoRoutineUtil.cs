/*
 * Hands out reusable coroutine yield instructions so repeated waits don't allocate a new object
 * each time. End-of-frame and fixed-update waits are single shared instances, and WaitForSeconds
 * instances are cached per duration. WaitForSecondsRealtime is created anew on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoroutineUtil
{
    private static WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
    private static WaitForFixedUpdate fixedUpdate = new WaitForFixedUpdate();

    /// <summary>
    /// Int and float durations use separate caches, so WaitForSeconds(2) and WaitForSeconds(2f)
    /// return different instances. Entries are never removed, and float keys must match exactly to
    /// reuse an entry.
    /// </summary>
    private static Dictionary<int, WaitForSeconds> WaitForSecondsICache = new Dictionary<int, WaitForSeconds>();
    private static Dictionary<float, WaitForSeconds> WaitForSecondsFCache = new Dictionary<float, WaitForSeconds>();

    public static WaitForEndOfFrame WaitForEndOfFrame
    {
        get
        {
            return endOfFrame;
        }
    }

    public static WaitForFixedUpdate WaitForFixedUpdate
    {
        get
        {
            return fixedUpdate;
        }
    }

    public static WaitForSeconds WaitForSeconds(int seconds)
    {
        if (WaitForSecondsICache.ContainsKey(seconds))
        {
            return WaitForSecondsICache[seconds];
        }
        else
        {
            WaitForSeconds wfs = new WaitForSeconds(seconds);
            WaitForSecondsICache.Add(seconds, wfs);
            return wfs;
        }
    }

    public static WaitForSeconds WaitForSeconds(float seconds)
    {
        if (WaitForSecondsFCache.ContainsKey(seconds))
        {
            return WaitForSecondsFCache[seconds];
        }
        else
        {
            WaitForSeconds wfs = new WaitForSeconds(seconds);
            WaitForSecondsFCache.Add(seconds, wfs);
            return wfs;
        }
    }

    public static WaitForSecondsRealtime WaitForSecondsRealtime(int seconds)
    {
        WaitForSecondsRealtime wfsr = new WaitForSecondsRealtime(seconds);
        return wfsr;
    }

    public static WaitForSecondsRealtime WaitForSecondsRealtime(float seconds)
    {
        WaitForSecondsRealtime wfsr = new WaitForSecondsRealtime(seconds);
        return wfsr;
    }


}
