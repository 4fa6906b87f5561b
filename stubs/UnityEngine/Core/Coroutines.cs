// Stand-in for the Unity engine's coroutine scheduler (internal), headless; see README.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Coroutines
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();
        private static bool inFixedPhase;

        internal static void Clear()
        {
            foreach (Coroutine c in running)
            {
                c.done = true;
            }
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner == null || owner.destroyed || owner.owner == null || !owner.owner.activeInHierarchy)
            {
                string n = ReferenceEquals(owner, null) || owner.owner == null ? "" : owner.owner.name;
                Debug.LogError("Coroutine couldn't be started because the the game object '" + n + "' is inactive!");
                return null;
            }
            return Launch(owner, routine);
        }

        private static Coroutine Launch(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            running.Add(c);
            Step(c);
            return c;
        }

        /// Advances a coroutine to its next yield and records what it waits on.
        private static void Step(Coroutine c)
        {
            if (!inFixedPhase)
            {
                c.stepFrame = Time.frameCount;
            }
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    more = false;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                object y = c.routine.Current;
                c.waitingOn = y;
                if (y is WaitForSeconds)
                {
                    c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                    return;
                }
                if (y is Coroutine)
                {
                    Coroutine child = (Coroutine)y;
                    if (child.done)
                    {
                        continue;
                    }
                    child.waiters.Add(c);
                    return;
                }
                if (y is CustomYieldInstruction)
                {
                    bool wait;
                    try
                    {
                        wait = ((CustomYieldInstruction)y).keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c.owner);
                        Finish(c);
                        return;
                    }
                    if (!wait)
                    {
                        c.waitingOn = null;
                    }
                    return;
                }
                if (y is IEnumerator)
                {
                    Coroutine child = Launch(c.owner, (IEnumerator)y);
                    c.waitingOn = child;
                    if (child.done)
                    {
                        continue;
                    }
                    child.waiters.Add(c);
                    return;
                }
                return;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
            Coroutine[] waiters = c.waiters.ToArray();
            c.waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.done && ReferenceEquals(w.waitingOn, c))
                {
                    Step(w);
                }
            }
        }

        private static void Kill(Coroutine c)
        {
            if (c.done)
            {
                return;
            }
            c.done = true;
            running.Remove(c);
        }

        /// Resumes the coroutines whose wait ends in this phase of the frame.
        internal static void Run(Phase phase)
        {
            inFixedPhase = phase == Phase.Fixed;
            try
            {
                RunPhase(phase);
            }
            finally
            {
                inFixedPhase = false;
            }
        }

        private static void RunPhase(Phase phase)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.owner == null || c.owner.destroyed)
                {
                    continue;
                }
                if (Ready(c, phase))
                {
                    Step(c);
                }
            }
        }

        private static bool Ready(Coroutine c, Phase phase)
        {
            object y = c.waitingOn;
            if (y is WaitForFixedUpdate)
            {
                return phase == Phase.Fixed;
            }
            if (y is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || c.stepFrame == Time.frameCount)
            {
                return false;
            }
            if (y == null)
            {
                return true;
            }
            if (y is WaitForSeconds)
            {
                return Time.time >= c.waitUntil;
            }
            if (y is Coroutine)
            {
                return ((Coroutine)y).done;
            }
            if (y is AsyncOperation)
            {
                return ((AsyncOperation)y).isDone;
            }
            if (y is CustomYieldInstruction)
            {
                try
                {
                    return !((CustomYieldInstruction)y).keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.owner);
                    Kill(c);
                    return false;
                }
            }
            return true;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.owner, owner))
            {
                Kill(routine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && ReferenceEquals(c.routine, routine))
                {
                    Kill(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner) && c.methodName == methodName)
                {
                    Kill(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    Kill(c);
                }
            }
        }
    }
}
