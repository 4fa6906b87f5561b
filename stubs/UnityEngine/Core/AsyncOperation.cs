// Stand-in for the Unity engine API (UnityEngine.AsyncOperation), headless; see README.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool doneValue;
        internal float progressValue;
        private Action<AsyncOperation> completedHandlers;

        public bool isDone
        {
            get { return doneValue; }
        }

        public float progress
        {
            get { return doneValue ? 1f : progressValue; }
        }

        /// <summary>
        /// This is stored only, while in Unity false holds a scene load at 0.9 progress.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// This is stored only, while Unity orders queued loads by it.
        /// </summary>
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (doneValue)
                {
                    value(this);
                }
                else
                {
                    completedHandlers += value;
                }
            }
            remove { completedHandlers -= value; }
        }

        internal void Finish()
        {
            if (doneValue)
            {
                return;
            }
            doneValue = true;
            progressValue = 1f;
            if (completedHandlers != null)
            {
                try
                {
                    completedHandlers(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
