/*
 * Base for a step in a playable sequence that starts either immediately or after a delay counted
 * in scaled or unscaled time. Play either calls PlayInternal at once or arms a countdown, and the
 * owner must call Update every frame for delayed steps to start. Subclasses supply PlayInternal,
 * IsFinished and UpdateName, and read playAfterTime so that a step still waiting is not treated as
 * finished.
 */
using System;
using UnityEngine;


namespace FENRIREX
{
    [Serializable]
    public class TSPlayableObject
    {
        [HideInInspector]
        [SerializeField]
        protected string dynamicName;

        [SerializeField]
        private float startDelay = 0;

        [SerializeField]
        private bool unscaledTime = false;

        private float timeToPlay = 0;
        protected bool playAfterTime = false;

        private bool cachedPlayDirection;

        protected virtual void PlayInternal(bool forward)
        {
        }

        internal virtual bool IsFinished()
        {
            return true;
        }

        internal virtual void UpdateName(int index)
        {
            this.dynamicName = string.Format("Element ({0})", index);
        }

        internal void Play(bool forward)
        {
            // Only an exact zero delay plays immediately; any other value, including a negative
            // one, waits at least until the next Update.
            if (startDelay == 0)
            {
                PlayInternal(forward);
            }
            else 
            {
                timeToPlay = startDelay;
                // The direction is stored so the deferred PlayInternal uses the direction of the
                // call that armed it; a later Play overwrites both it and the countdown.
                cachedPlayDirection = forward;
                playAfterTime = true;
            }            
        }
        

        internal void Update()
        {
            if (playAfterTime)
            {
                if (unscaledTime)
                {
                    timeToPlay -= Time.unscaledDeltaTime;
                }
                else 
                {
                    timeToPlay -= Time.deltaTime;
                }

                // Strict < 0 means a 0.25s delay at 0.1s per frame leaves 0.15, then 0.05, then
                // -0.05, so the step starts on the third Update.
                if(timeToPlay < 0)
                {
                    playAfterTime = false;
                    PlayInternal(cachedPlayDirection);
                }
            }
        }
    }   
}
