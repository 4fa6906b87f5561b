/*
 * Plays a sound as a step in a playable sequence, either through an assigned AudioSource or, when
 * none is set, by passing audioName to the static onPlayAudio hook for other code to handle. Only
 * forward plays produce sound. With an AudioSource the step is finished once the delay has passed
 * and the source stops; without one it is finished as soon as the delay has passed.
 */
using System;
using UnityEngine;

namespace FENRIREX
{
    [Serializable]
    public class TSPlayableAudioObject : TSPlayableObject
    {
        /// <summary>
        /// Shared by every instance; when it is null and no AudioSource is assigned, a play does
        /// nothing.
        /// </summary>
        public static OnPlayAudio onPlayAudio;

        public delegate void OnPlayAudio(string audioClipName);

        [SerializeField]
        private string audioName;

        [SerializeField]
        private AudioSource audioSource;

        /// <summary>
        /// The source's object name takes precedence over audioName; the base name is used only
        /// when both are missing.
        /// </summary>
        internal override void UpdateName(int index)
        {
            if (audioSource != null)
            {
                this.dynamicName = string.Format("{0} ({1})", audioSource.name, index);
            }
            else if (!string.IsNullOrEmpty(audioName))
            {
                this.dynamicName = string.Format("{0} ({1})", audioName, index);
            }
            else 
            {
                base.UpdateName(index);
            }
        }

        protected override void PlayInternal(bool forward)
        {
            if (!forward)
            {
                return;
            }

            if (audioSource != null)
            {
                audioSource.Play();
            }
            else if (onPlayAudio != null)
            {
                onPlayAudio(audioName);
            }
        }

        internal override bool IsFinished()
        {
            if (audioSource != null)
            {
                return !playAfterTime && !audioSource.isPlaying;
            }
            return !playAfterTime;
        }      
    }
    
}
