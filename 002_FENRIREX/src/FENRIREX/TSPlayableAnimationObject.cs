/*
 * Plays a legacy Animation component as one step of a playable sequence, reusing the base class's
 * start delay. Its display name joins the component name, the default clip's name when one is set,
 * and the element index. It counts as finished when no Animation is assigned, or once the delay
 * has passed and the animation has stopped.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
    [Serializable]
    public class TSPlayableAnimationObject : TSPlayableObject
    {
        [SerializeField]
        private Animation animation;
        internal override void UpdateName(int index)
        {
            if (animation != null)
            {
                if (animation.clip != null)
                {
                    this.dynamicName = string.Format("{0} - {1} ({2})", animation.name, animation.clip.name, index);
                }
                else 
                {
                    this.dynamicName = string.Format("{0} ({1})", animation.name, index); 
                }           
            }
            else
            {
                base.UpdateName(index);
            }
        }

        /// <summary>
        /// forward is ignored; Animation.Play starts the default clip whichever direction is
        /// requested.
        /// </summary>
        protected override void PlayInternal(bool forward)
        {
            if (animation != null)
            {
                animation.Play();
            }
        }

        /// <summary>
        /// A step still waiting out its delay reports unfinished even though nothing is playing
        /// yet.
        /// </summary>
        internal override bool IsFinished()
        {
            return animation == null ? true : !playAfterTime && !animation.isPlaying;     
        }
    }
}
