/*
 * Drives a TSTweenFab prefab as a step in an effects group. InitTweenFab must run before playing:
 * it adopts a supplied instance or instantiates the prefab under the owner's tweenTarget and
 * initialises it, then caches the result in tweenFabInstance. Play forwards tweenAction and the
 * direction to that instance after the base delay. The step is finished when there is no instance,
 * or once the delay has passed and the instance reports it is finished.
 */
using System;
using AnimationOrTween;
using UnityEngine;

namespace FENRIREX
{
    [Serializable]
    public class TSPlayableTweenObject : TSPlayableObject
    {
        [SerializeField]
        private TSTweenFab tweenFab;

        [SerializeField]
        public TweenAction tweenAction = TweenAction.Play;

        [SerializeField]
        public Direction playDirection = Direction.Forward;

        public TSTweenFab tweenFabInstance
        {
            get;
            private set;
        }

        /// <summary>
        /// False until InitTweenFab has produced an instance, so callers can test it without a null
        /// check.
        /// </summary>
        public bool enabled
        {
            get { return tweenFabInstance != null && tweenFabInstance.enabled; }
        }

        [HideInInspector]
        public Action onTweenFinished;

        internal TSEffectsGroup owner;

        /// <summary>
        /// Reads the serialized prefab rather than the instance, so it needs tweenFab to be
        /// assigned.
        /// </summary>
        public string TweenFabName
        {
            get { return tweenFab.name; }
        }

        internal override void UpdateName(int index)
        {
            if (tweenFab != null)
            {
                this.dynamicName = string.Format("{0} ({1})", tweenFab.name, index);
            }
            else 
            {
                base.UpdateName(index);
            }
        }

        protected override void PlayInternal(bool forward)
        {
            if (tweenFabInstance != null)
            {
                tweenFabInstance.PlayInternal(tweenAction, forward);
            }
        }

        internal override bool IsFinished()
        {
            if (tweenFabInstance == null)
            {
                return true;
            }
            return !playAfterTime && tweenFabInstance.IsFinished;
        }

        internal TSTweenFab InitTweenFab(TSEffectsGroup owner, TSTweenFab instance)
        {
            this.owner = owner;
            // A supplied instance always replaces the current one and is not initialised here.
            // Otherwise the prefab is instantiated only once, and later calls reuse it.
            if(instance != null)
            {
                this.tweenFabInstance = instance;                                
            }
            else if (tweenFabInstance == null)
            {
                tweenFabInstance = GameObject.Instantiate(tweenFab);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the new parent.
                tweenFabInstance.transform.SetParent(owner.tweenTarget.transform, false);
                tweenFabInstance.Init(owner, playDirection);
            }                

            return tweenFabInstance;
        }

        /// <summary>
        /// Does nothing until an instance exists.
        /// </summary>
        internal void ResetTweensManual()
        {
            if (tweenFabInstance != null)
            {
                tweenFabInstance.ResetTween();
            }
        }  
    }
}
