// Stand-in for the Unity engine's player loop: the host and the tests drive it one frame at a time; see README.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class PendingDestroy
        {
            internal Object target;
            internal float due;
        }

        private static readonly List<PendingDestroy> destroys = new List<PendingDestroy>();
        private static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        private static bool quitRequested;

        /// Unscaled seconds per simulated frame.
        public static float FrameTime = 1f / 60f;

        public static bool QuitRequested
        {
            get { return quitRequested; }
        }

        /// Registers the builder of a scene: it makes the scene's root objects when the scene is loaded.
        public static void RegisterScene(string name, Action build)
        {
            if (!SceneManager.builders.ContainsKey(name))
            {
                SceneManager.buildOrder.Add(name);
            }
            SceneManager.builders[name] = build;
        }

        /// Inside a scene builder: gives the objects made so far their placeholder references now, so that
        /// the builder can reach them (they are given after the builder returns otherwise).
        public static void FillPlaceholders()
        {
            Lifecycle.FillDeferredPlaceholders();
        }

        /// Destroys everything without messages, unloads the scenes, sets time to 0 and reseeds Random with 0;
        /// scene registrations and subscriptions to Application.logMessageReceived and the SceneManager events stay.
        public static void Reset()
        {
            Lifecycle.Clear();
            Coroutines.Clear();
            SceneData.Reset();
            SceneManager.Reset();
            destroys.Clear();
            pendingOps.Clear();
            quitRequested = false;
            Time.Reset();
            Application.Reset();
            Random.InitState(0);
            Resources.ResetCache();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// One frame: Start, FixedUpdate(s), Update, coroutines, LateUpdate, end of frame, Destroy, scene loads.
        public static void Frame()
        {
            float dt = FrameTime;
            Time.frameCountValue++;
            Time.unscaledDeltaTimeValue = dt;
            Time.unscaledTimeValue += dt;
            float scaled = dt * Time.timeScale;
            Time.deltaTimeValue = scaled;
            Time.timeValue += scaled;

            RunStarts();

            while (Time.fixedDeltaTime > 0f && Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-5f)
            {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Call("FixedUpdate", true);
                    Coroutines.Run(Coroutines.Phase.Fixed);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }

            Call("Update", false);
            Coroutines.Run(Coroutines.Phase.Update);
            Call("LateUpdate", true);
            Coroutines.Run(Coroutines.Phase.EndOfFrame);
            // Delayed Destroy runs here, after the end-of-frame coroutines; Unity destroys before
            // rendering, so WaitForEndOfFrame there already sees the objects gone.
            RunDestroys();
            SceneManager.ProcessPending();
            FinishPendingOps();
            Lifecycle.PruneBehaviours();
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in Lifecycle.behaviours.ToArray())
            {
                StartIfNeeded(mb);
            }
        }

        private static void StartIfNeeded(MonoBehaviour mb)
        {
            if (!mb.started && !mb.destroyed && mb.enabledState)
            {
                mb.started = true;
                Messages.Invoke(mb, "Start");
            }
        }

        private static void Call(string message, bool startedOnly)
        {
            foreach (MonoBehaviour mb in Lifecycle.behaviours.ToArray())
            {
                if (mb.destroyed || !mb.enabledState)
                {
                    continue;
                }
                if (!mb.started)
                {
                    if (startedOnly)
                    {
                        continue;
                    }
                    StartIfNeeded(mb);
                    if (mb.destroyed || !mb.enabledState)
                    {
                        continue;
                    }
                }
                if (Messages.HasMethod(mb.GetType(), message))
                {
                    Messages.Invoke(mb, message);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroy p = new PendingDestroy();
            p.target = target;
            p.due = Time.timeValue + delay;
            destroys.Add(p);
        }

        private static void RunDestroys()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (PendingDestroy p in destroys.ToArray())
                {
                    if (p.due <= Time.timeValue + 1e-5f)
                    {
                        destroys.Remove(p);
                        Lifecycle.DestroyNow(p.target);
                        any = true;
                    }
                }
            }
            destroys.RemoveAll(p => !Object.IsAlive(p.target));
        }

        internal static void AddPendingOp(AsyncOperation op)
        {
            pendingOps.Add(op);
        }

        private static void FinishPendingOps()
        {
            AsyncOperation[] ops = pendingOps.ToArray();
            pendingOps.Clear();
            foreach (AsyncOperation op in ops)
            {
                op.Finish();
            }
        }

        /// Raises OnApplicationFocus(hasFocus) on all live behaviours.
        public static void SetFocus(bool hasFocus)
        {
            Messages.Broadcast("OnApplicationFocus", hasFocus, true);
        }

        /// Raises OnApplicationPause(paused) on all live behaviours.
        public static void SetPause(bool paused)
        {
            Messages.Broadcast("OnApplicationPause", paused, true);
        }

        internal static void RequestQuit()
        {
            if (quitRequested)
            {
                return;
            }
            quitRequested = true;
            Messages.Broadcast("OnApplicationQuit", null, false);
        }
    }
}
