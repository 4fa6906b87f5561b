/*
 * Plays a set of tweens, audio, animations, particle systems and custom playables together, in one
 * direction, when a chosen pointer, drag or selection event arrives, and raises onFinished once
 * all of them report finished. Start points the tweens at a target, registers each tween's fab in
 * a static table shared by every group on that target, and can play at once. Play checks whether
 * the target is active, hooks the tween callbacks and starts every playable. Update then ticks
 * each playable every frame, can switch the target off once its tweens stop in the matching
 * direction, and polls IsFinished until all are done. Paired events play forward on one edge and,
 * with alsoPlayReverse set, backward on the opposite edge.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;


namespace FENRIREX
{
    /// <summary>
    /// This component takes any animations, tweens and audio source as its children
    /// and allows you to play an effect that plays all of their components and fires an event
    /// when finished. It can be manually triggered by calling its Play() function as part of a
    /// UnityEvent or when buttons are clicked. Multiple groups can exist on one object which
    /// allows intricate combinations of effects.
    /// </summary>
    [Serializable]
    public class TSEffectsGroup : MonoBehaviour, 
        IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDropHandler,
        ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Manual matches no handler below, so such a group runs only when Play is called directly;
        /// PlayOnStart plays forward once from Start.
        /// </summary>
        public enum CustomEventTriggerType
        {
            Manual,
            OnClick,
            OnHoverEnter,
            OnHoverExit,
            OnPress,
            OnRelease,
            OnSelect,
            OnDeselect,
            OnDrag,
            OnDrop,
            PlayOnStart
        }

        public enum ResetOnPlay
        {
            ContinueFromCurrent,
            RestartTween,
            RestartIfNotPlaying,
        }

        /// <summary>
        /// Whether this is used to activate select states in the UI when it is selected.
        /// </summary>
        public static bool SelectIsAlsoHover = false;

        /// <summary>
        /// The name of the group. Keep it unique.
        /// </summary>
        [HideInInspector]
        public string groupName = null;

        /// <summary>
        /// It the target instead of this object, where all the tweens should be applied by default.
        /// </summary>
        [HideInInspector]
        public GameObject tweenTarget;

        /// <summary>
        /// An enum describing which event will start the effects in this group.
        /// </summary>
        [HideInInspector]
        public CustomEventTriggerType triggerCondition;

        /// <summary>
        /// Play the effect in reverse when the effect becomes inactive.
        /// For example: highlighting buttons when you enter their hitbox,
        /// then un-highlighting them when you exit their hitbox.
        /// </summary>
        [HideInInspector]
        public bool alsoPlayReverse = false;

        /// <summary>
        /// Activate the object to which this script is attatched if it's not active when any Play() methods are called.
        /// </summary>
        [HideInInspector]
        public AnimationOrTween.EnableCondition ifTargetDisabledOnPlay;

        /// <summary>
        /// Actions to perform when the effect finished based on what direction it was played in.
        /// </summary>
        [HideInInspector]
        public AnimationOrTween.DisableCondition whenFinished;

        /// <summary>
        /// What happens if the tween has been played but is already playing.
        /// </summary>
        [HideInInspector]
        public ResetOnPlay onActivation = ResetOnPlay.RestartTween;

        /// <summary>
        /// Whether to raise the onFinished event if the effect is interupted by the object's deactivation.
        /// </summary>
        [HideInInspector]
        public bool raiseOnFinishedOnDisable = true;

        /// <summary>
        /// List of all tweens on this effect group.
        /// </summary>
        [Space]
        [SerializeField]
        List<TSPlayableTweenObject> tweens = new List<TSPlayableTweenObject>();

        /// <summary>
        /// List of all audios on this effect group.
        /// </summary>
        [SerializeField]
        List<TSPlayableAudioObject> audios = new List<TSPlayableAudioObject>();

        /// <summary>
        /// List of all animations on this effect group.
        /// </summary>
        [SerializeField]
        List<TSPlayableAnimationObject> animations = new List<TSPlayableAnimationObject>();

        /// <summary>
        /// List of all particleSystems on this effect group.
        /// </summary>
        [SerializeField]
        List<TSPlayableParticleSystemObject> particleSystems = new List<TSPlayableParticleSystemObject>();

        /// <summary>
        /// List of all customs on this effect group.
        /// </summary>
        [SerializeField]
        List<TSPlayableObject> customs = new List<TSPlayableObject>();

        /// <summary>
        /// Event when the effect finishes.
        /// </summary>
        public UnityEvent onFinished = new UnityEvent();

        /// <summary>
        /// Whether this group is currently playing.
        /// </summary>
        bool isPlaying = false;

        /// <summary>
        /// Whether this group has triggered the event for when it's finished.
        /// </summary>
        bool didTriggerFinished = false;

        /// <summary>
        /// Unique id for this tween group.
        /// </summary>
        [HideInInspector]
        public Guid editorGuid = Guid.NewGuid();

        /// <summary>
        /// Tweenfab dictionary to be used if being called by its owning tween fab.
        /// </summary>
        static Dictionary<GameObject, Dictionary<string, TSTweenFab>> tweenFabInstances = new Dictionary<GameObject, Dictionary<string, TSTweenFab>>();

        /// <summary>
        /// tweenTarget falls back to this object only here, so Play and Update depend on Start
        /// having run before them.
        /// </summary>
        void Start()
        {
            // Initialize tween fabs.
            if (tweenTarget == null)
            {
                tweenTarget = gameObject;
            }
            // The outer key is the target object, so every group aiming at the same target shares
            // one table of fabs keyed by name.
            if (!tweenFabInstances.ContainsKey(tweenTarget))
            {
                tweenFabInstances.Add(tweenTarget, new Dictionary<string, TSTweenFab>());
            }
            for (int i = 0; i < tweens.Count; i++)
            {
                TSPlayableTweenObject tween = tweens[i];
                string tweenFabName = tween.TweenFabName;
                TSTweenFab tweenFab = null;
                // TryGetValue leaves tweenFab null when no group has registered this name on the
                // target yet, so InitTweenFab receives either the stored fab or null.
                tweenFabInstances[tweenTarget].TryGetValue(tweenFabName, out tweenFab);

                TSTweenFab newTweenFab = tween.InitTweenFab(this, tweenFab);
                // Only the first fab registered under a name is stored; a later group with the
                // same name on the same target keeps what InitTweenFab gave it, while the table
                // keeps the first.
                if (!tweenFabInstances[tweenTarget].ContainsKey(tweenFabName))
                {
                    tweenFabInstances[tweenTarget].Add(tweenFabName, newTweenFab);
                }
            }

            // Plays after the fab setup so that every tween already has its fab when it starts.
            if (triggerCondition == CustomEventTriggerType.PlayOnStart)
            {
                Play(true);
            }
        }

        /// <summary>
        /// Activates any children with tweens and plays them in sequence if they have bound tween events.
        /// </summary>
        /// <param name="forward">Whether to play the group forwards or in reverse.</param>
        public void Play(bool forward = true)
        {
            // Every play resets this counter to zero; OnTweenFinished counts down from it.
            mActive = 0;
            // With PlayAnyway the inactive-target check is skipped. EnableThenPlay activates the
            // target and carries on. Any other setting fires onFinished at once and plays nothing,
            // so listeners still get their completion call.
            if (tweenTarget.activeInHierarchy == false && ifTargetDisabledOnPlay != AnimationOrTween.EnableCondition.PlayAnyway)
            {
                if (ifTargetDisabledOnPlay == AnimationOrTween.EnableCondition.EnableThenPlay)
                {
                    tweenTarget.SetActive(true);
                }
                else
                {
                    onFinished.Invoke();
                    return;
                }
            }
            // A group with no tweens switches its target off at the moment of play unless
            // whenFinished is DoNotDisable, before the audio and other effects start.
            if (tweens.Count == 0)
            {
                if (whenFinished != AnimationOrTween.DisableCondition.DoNotDisable)
                {
                    tweenTarget.SetActive(false);
                }
            }
            else
            {
                activated = false;
                for (int i = 0, imax = tweens.Count; i < imax; i++)
                {
                    // Assigned again on every play, which replaces any earlier callback on that
                    // tween.
                    tweens[i].onTweenFinished = OnTweenFinished;
                }
            }

            // Clearing the flag and setting isPlaying arms the completion poll in Update, so a
            // replay fires onFinished again even when the previous run already did.
            didTriggerFinished = false;

            isPlaying = true;

            // All five kinds start in the same frame with the same direction: tweens first, then
            // audio, animations, particle systems and customs.
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].Play(forward);
            }
            for (int i = 0; i < audios.Count; i++)
            {
                audios[i].Play(forward);
            }
            for (int i = 0; i < animations.Count; i++)
            {
                animations[i].Play(forward);
            }
            for (int i = 0; i < particleSystems.Count; i++)
            {
                particleSystems[i].Play(forward);
            }
            for (int i = 0; i < customs.Count; i++)
            {
                customs[i].Play(forward);
            }
        }

        /// <summary>
        /// Resets all tweens so that they are no longer in the middle of tweening.
        /// Useful for when you fiddle with the object's transform at runtime.
        /// </summary>
        public void ResetTweensManual()
        {
            // Passes the reset to each tween; audio, animations, particle systems and customs are
            // left untouched.
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].ResetTweensManual();
            }
        }

        /// <summary>
        /// Does nothing until Play sets isPlaying. The run ends when every playable reports
        /// finished, or when the object is disabled while raiseOnFinishedOnDisable is set.
        /// </summary>
        void Update()
        {
            if (isPlaying)
            {
                // Skips the frame while the editor is not in play mode.
                if (Application.isEditor && !Application.isPlaying)
                {
                    return;
                }

                // whenFinished and each tween's playDirection are compared by integer value. For
                // example, if the two enums hold the same number, the target is switched off only
                // once every tween is disabled and last played in that direction. Any tween that
                // is still enabled ends the scan at once. With an empty tween list, both flags
                // stay true, so the target is switched off on the first frame of play.
                if (whenFinished != AnimationOrTween.DisableCondition.DoNotDisable && tweens != null)
                {
                    bool allDone = true;
                    bool dirMatch = true;
                    for (int i = 0; i < tweens.Count; i++)
                    {
                        var tween = tweens[i];
                        if (tween.enabled)
                        {
                            allDone = false;
                            break;
                        }
                        else if ((int)tween.playDirection != (int)whenFinished)
                        {
                            dirMatch = false;
                        }
                    }
                    if (allDone && dirMatch)
                    {
                        // When the target is this object, this call also runs OnDisable, which can
                        // fire onFinished before the poll below gets a chance to.
                        tweenTarget.SetActive(false);
                    }
                }

                // The group ticks its playables itself rather than relying on their own
                // components, so none of them advances while isPlaying is false.
                for (int i = 0; i < tweens.Count; i++)
                {
                    tweens[i].Update();
                }
                for (int i = 0; i < audios.Count; i++)
                {
                    audios[i].Update();
                }
                for (int i = 0; i < animations.Count; i++)
                {
                    animations[i].Update();
                }
                for (int i = 0; i < particleSystems.Count; i++)
                {
                    particleSystems[i].Update();
                }
                for (int i = 0; i < customs.Count; i++)
                {
                    customs[i].Update();
                }

                // result stays true only while each playable answers IsFinished, and the first
                // false skips every check after it. Empty lists leave it true, so a group with no
                // playables finishes on the first frame after Play.
                if (!didTriggerFinished)
                {
                    bool result = true;
                    for (int i = 0; i < tweens.Count; i++)
                    {
                        if (result == false) break;
                        result = tweens[i].IsFinished();
                    }
                    for (int i = 0; i < audios.Count; i++)
                    {
                        if (result == false) break;
                        result = audios[i].IsFinished();
                    }
                    for (int i = 0; i < animations.Count; i++)
                    {
                        if (result == false) break;
                        result = animations[i].IsFinished();
                    }
                    for (int i = 0; i < particleSystems.Count; i++)
                    {
                        if (result == false) break;
                        result = particleSystems[i].IsFinished();
                    }
                    for (int i = 0; i < customs.Count; i++)
                    {
                        if (result == false) break;
                        result = customs[i].IsFinished();
                    }

                    // Both flags are set before the event is invoked, so a listener that calls
                    // Play again re-arms the group and nothing here overwrites that afterwards.
                    if (result)
                    {
                        isPlaying = false;
                        didTriggerFinished = true;
                        onFinished.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Editor only. Each entry is renamed by its index within its own list, so reordering a
        /// list in the inspector changes the names.
        /// </summary>
        void OnValidate()
        {
            if (!Application.isEditor)
            {
                return;
            }
            for (int i = 0; i < tweens.Count; i++)
            {
                tweens[i].UpdateName(i);
            }
            for (int i = 0; i < audios.Count; i++)
            {
                audios[i].UpdateName(i);
            }
            for (int i = 0; i < animations.Count; i++)
            {
                animations[i].UpdateName(i);
            }
            for (int i = 0; i < particleSystems.Count; i++)
            {
                particleSystems[i].UpdateName(i);
            }
            for (int i = 0; i < customs.Count; i++)
            {
                customs[i].UpdateName(i);
            }
        }

        /// <summary>
        /// With raiseOnFinishedOnDisable set, disabling stops the run and fires onFinished even if
        /// nothing was playing. Without it, isPlaying stays set and the poll carries on when the
        /// object is enabled again.
        /// </summary>
        void OnDisable()
        {
            if (raiseOnFinishedOnDisable)
            {
                isPlaying = false;
                didTriggerFinished = true;
                onFinished.Invoke();
            }
        }

        /// <summary>
        /// OnDrag groups play forward when the drag begins. OnDrop groups with alsoPlayReverse set
        /// rewind here, so that the drop can play them forward again.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnDrag)
            {
                Play(true);
            }
            else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDrop)
            {
                Play(false);
            }
        }

        /// <summary>
        /// Unity sends drops to the object under the pointer at release, so this runs on the drop
        /// target, not necessarily on the object that was dragged.
        /// </summary>
        public virtual void OnDrop(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnDrag)
            {
                Play(false);
            }
            else if (triggerCondition == CustomEventTriggerType.OnDrop)
            {
                Play(true);
            }
        }

        /// <summary>
        /// Enter and exit mirror each other: the matching trigger plays forward, and the opposite
        /// trigger plays backward only when alsoPlayReverse is set.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnHoverEnter)
            {
                Play(true);
            }
            else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnHoverExit)
            {
                Play(false);
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnHoverExit)
            {
                Play(true);
            }
            else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnHoverEnter)
            {
                Play(false);
            }
        }

        /// <summary>
        /// Press and release follow the same forward and reverse pairing as hover enter and exit.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnPress)
            {
                Play(true);
            }
            else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnRelease)
            {
                Play(false);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnRelease)
            {
                Play(true);
            }
            else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnPress)
            {
                Play(false);
            }
        }

        /// <summary>
        /// Clicks have no opposite edge, so alsoPlayReverse has no effect on OnClick groups.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (triggerCondition == CustomEventTriggerType.OnClick)
            {
                Play(true);
            }
        }

        /// <summary>
        /// SelectIsAlsoHover is static, so it changes selection handling for every group at once.
        /// When it is set, OnHoverEnter groups play forward on select just as OnSelect groups do.
        /// The else-if branch is reached only by OnDeselect groups with alsoPlayReverse set,
        /// because OnHoverEnter is already taken by the first branch.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
            if (SelectIsAlsoHover)
            {
                if (triggerCondition == CustomEventTriggerType.OnSelect || triggerCondition == CustomEventTriggerType.OnHoverEnter)
                {
                    Play(true);
                }
                else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDeselect || triggerCondition == CustomEventTriggerType.OnHoverEnter)
                {
                    Play(false);
                }
            }
            else
            {
                if (triggerCondition == CustomEventTriggerType.OnSelect)
                {
                    Play(true);
                }
                else if (alsoPlayReverse && triggerCondition == CustomEventTriggerType.OnDeselect)
                {
                    Play(false);
                }
            }
        }

        /// <summary>
        /// Mirrors OnSelect: when select counts as hover, deselecting plays OnSelect and
        /// OnHoverEnter groups backward.
        /// </summary>
        public virtual void OnDeselect(BaseEventData eventData)
        {
            if (SelectIsAlsoHover)
            {
                if (triggerCondition == CustomEventTriggerType.OnSelect || triggerCondition == CustomEventTriggerType.OnHoverEnter)
                {
                    Play(false);
                }
                else if (triggerCondition == CustomEventTriggerType.OnDeselect)
                {
                    Play(true);
                }
            }
            else
            {
                if (triggerCondition == CustomEventTriggerType.OnSelect)
                {
                    Play(false);
                }
                else if (triggerCondition == CustomEventTriggerType.OnDeselect)
                {
                    Play(true);
                }
            }
        }

        /// <summary>
        /// Static, so one value is shared by every group.
        /// </summary>
        public static TSEffectsGroup current;

        /// <summary>
        /// Reset by each Play and decremented once for each tween-finished callback.
        /// </summary>
        internal int mActive = 0;

        /// <summary>
        /// Play assigns this to every tween; it returns early unless the decrement lands exactly on
        /// zero.
        /// </summary>
        private void OnTweenFinished()
        {
            if (--mActive != 0)
            {
                return;
            }
            if (current == null)
            {
                current = this;
                current = null;
            }
        }

        /// <summary>
        /// Play clears this flag whenever the group has at least one tween.
        /// </summary>
        internal bool activated { get; set; }
    }
}
