/*
 * Plays a ParticleSystem as a step in a playable sequence, optionally including its child systems,
 * after the base class's start delay. It counts as finished when no system is assigned, or once
 * the delay has passed and the system reports that it is no longer playing.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
    [Serializable]
    public class TSPlayableParticleSystemObject : TSPlayableObject
    {
        [SerializeField]
        private ParticleSystem particleSystem;

        [SerializeField]
        private bool playWithChildrenParticles;

        internal override void UpdateName(int index)
        {
            if (particleSystem != null)
            {
                this.dynamicName = string.Format("{0} ({1})", particleSystem.name, index);
            }
            else
            {
                base.UpdateName(index);
            }
        }

        /// <summary>
        /// forward is ignored, so backward plays also start the system.
        /// </summary>
        protected override void PlayInternal(bool forward)
        {
            if (particleSystem != null)
            {
                particleSystem.Play(playWithChildrenParticles);
            }
        }

        internal override bool IsFinished()
        {
            return particleSystem == null ? true : !playAfterTime && !particleSystem.isPlaying;
        }
    }   
}
