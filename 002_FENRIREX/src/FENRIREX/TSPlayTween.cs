/*
 * Runs the UITweener components listed in tweenGroups in response to EventSystem pointer, drag and
 * selection events, as chosen by triggerCondition. Each handler calls Play(true) for the matching
 * event and Play(false) for its counterpart, so paired events run the tweens back and forth; for
 * example, OnPress plays forward on pointer down and backward on pointer up. Play may enable the
 * target, registers OnFinished on every tween and counts them in mActive. OnFinished counts down
 * and fires onFinished when the last tween reports. Update then deactivates the target when
 * whenFinished asks for it, every tween has stopped, and each ended in the direction whenFinished
 * names.
 */
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace FENRIREX
{
    [AddComponentMenu("FENRIREX/Interaction/TS Play Tween")]
    public class TSPlayTween : MonoBehaviour, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
    IPointerClickHandler, IDropHandler, IBeginDragHandler, IPointerEnterHandler, ISelectHandler, IDeselectHandler
    {
        /// <summary>
        /// Manual matches no handler, so with it the tweens run only when Play is called from code.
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
            OnDrop
        }

        /// <summary>
        /// ContinueFromCurrent lets a tween run on from its present position, and RestartTween
        /// always rewinds first. RestartIfNotPlaying rewinds only when the tween component is
        /// disabled, which is how a stopped tween is detected here.
        /// </summary>
        private enum ResetOnPlay
        {
            ContinueFromCurrent,
            RestartTween,
            RestartIfNotPlaying
        }
        
        [Tooltip("Target on which there is one or more tween.")]
        public GameObject tweenTarget;

        [Tooltip("The condition to start tweening.")]
        public CustomEventTriggerType triggerCondition;

        [Tooltip("What to do if the tweenTarget game object is currently disabled.")]
        public EnableCondition ifTargetDisabledOnPlay;

        [Tooltip("Whether the tween will be reset to the start or end when activated. If not, it will continue from where it currently is.")]
        [SerializeField]
        private ResetOnPlay onActivation;

        [Tooltip("What to do with the tweenTarget after the tween finishes.")]
        public DisableCondition whenFinished;

        [Tooltip("If there are multiple tweens, you can choose which ones get activated by changing their group.")]
        public List<UITweener> tweenGroups = new List<UITweener>();

        [Tooltip("Direction to tween in.")]
        public Direction playDirection = Direction.Forward;

        [Tooltip("Event delegates called when the animation finishes.")]
        public UnityEvent onFinished = new UnityEvent();

        /// <summary>
        /// Set to the instance whose onFinished listeners are running and cleared afterwards, so a
        /// listener can tell which component fired. While it is set, the OnFinished of any other
        /// instance still decrements its count but skips its callbacks.
        /// </summary>
        public static TSPlayTween current;

        /// <summary>
        /// Number of tweens started by the latest Play that have not yet reported finishing; Play
        /// recounts it from zero on every call, including calls that return early.
        /// </summary>
        private int mActive = 0;

        /// <summary>
        /// Set when Play starts tweens and cleared by Update once they have all stopped, so the
        /// disable check runs only after a play.
        /// </summary>
        private bool mPlayed = false;
        
        /// <summary>
        /// Falls back to this GameObject so Update can use tweenTarget directly; Play computes the
        /// same fallback for its own checks.
        /// </summary>
        void Start()
	    {
            if (tweenTarget == null)
            {
                tweenTarget = gameObject;
            }
        }

        /// <summary>
        /// Drag pairs the start of a drag with a drop: OnDrag plays forward here and backward in
        /// OnDrop, and OnDrop does the reverse.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnDrag)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnDrop)
            {
                this.Play(false);
            }
        }

        public virtual void OnDrop(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnDrag)
            {
                this.Play(false);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnDrop)
            {
                this.Play(true);
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnHoverEnter)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnHoverExit)
            {
                this.Play(false);
            }
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnHoverExit)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnHoverEnter)
            {
                this.Play(false);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnPress)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnRelease)
            {
                this.Play(false);
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnRelease)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnPress)
            {
                this.Play(false);
            }
        }

        /// <summary>
        /// A click has no opposite event, so OnClick only requests forward plays; in Toggle mode
        /// the requested direction is ignored anyway.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnClick)
            {
                this.Play(true);
            }
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnSelect)
            {
                this.Play(true);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnDeselect)
            {
                this.Play(false);
            }
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            if (this.triggerCondition == CustomEventTriggerType.OnSelect)
            {
                this.Play(false);
            }
            else if (this.triggerCondition == CustomEventTriggerType.OnDeselect)
            {
                this.Play(true);
            }
        }

        void Update()
        {
            // Skipped in edit mode so the disable logic never deactivates objects while the scene
            // is being edited.
            if (Application.isEditor && !Application.isPlaying)
            {
                return;
            }

            if (mPlayed && whenFinished != DisableCondition.DoNotDisable && tweenGroups != null)
	        {
                bool allDone = true;
                bool notDisabled = true;

                // A still-enabled tween means playback is ongoing, so the scan stops and the check
                // repeats next frame. Each stopped tween's direction is compared with whenFinished
                // cast to Direction, so the target is deactivated only if every tween ended in
                // that direction.
                for (int i = 0, imax = tweenGroups.Count; i < imax; ++i)
                {
                    UITweener tween = tweenGroups[i];
                    if (tween.enabled)
                    {
                        allDone = false;
                        break;
                    }
                    if (tween.direction != (Direction)whenFinished)
                    {
                        notDisabled = false;
                    }
                }

                if (allDone)
                {
                    mPlayed = false;
                    if (notDisabled)
                    {
                        tweenTarget.SetActive(false);
                    }
                }
	        }
        }
        public void Play(bool forward)
        {
            mActive = 0;

            GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;

            // Unless ifTargetDisabledOnPlay is EnableThenPlay, an inactive target, or one under an
            // inactive parent, makes Play do nothing. EnableThenPlay sets only the object's own
            // active flag, so an inactive parent still keeps it inactive in the hierarchy.
            if (!go.activeInHierarchy)
            {
                // If the object is disabled, don't do anything
                if (ifTargetDisabledOnPlay != EnableCondition.EnableThenPlay)
                {
                    return;
                }
                
                // Enable the game object before tweening it
                go.SetActive(true);
            }

            // If there are no tween groups set, disable the target
            if (tweenGroups.Count == 0)
            {
                // With nothing to tween, the target is deactivated at once whenever a disable
                // condition is chosen, and onFinished is not invoked.
                if (whenFinished != DisableCondition.DoNotDisable)
                {
                    tweenTarget.SetActive(false);
                }
            }
            else
            {
                bool activated = false;
                mPlayed = true;

	            // Reverse inverts the requested direction, so Play(true) runs the tweens backward;
	            // Toggle ignores forward in the loop below.
	            if (playDirection == Direction.Reverse)
                {
                    forward = !forward;
                }

                // Run through all tweens in the tween group and play them
                for (int i = 0, imax = tweenGroups.Count; i < imax; ++i)
                {
                    UITweener tween = tweenGroups[i];
                    if (!activated && !go.activeSelf)
                    {
                        activated = true;
                        go.SetActive(true);
                    }

                    ++mActive;

                    if (playDirection == Direction.Toggle)
                    {
					    // Removing before adding keeps exactly one OnFinished registration per
					    // tween across repeated plays, so a single finish cannot decrement mActive
					    // twice.
					    tween.onFinished.RemoveListener(OnFinished);
					    tween.onFinished.AddListener(OnFinished);
                        tween.Toggle();
                    }
                    else
                    {
                        // Play runs before ResetToBeginning so the tween's direction is set first
                        // and the reset moves it to the start of that direction; the Play below
                        // then runs it from there.
                        if (onActivation == ResetOnPlay.RestartTween ||
                            (onActivation == ResetOnPlay.RestartIfNotPlaying && !tween.enabled))
                        {
                            tween.Play(forward);
                            tween.ResetToBeginning();
                        }

				        tween.onFinished.RemoveListener(OnFinished);
				        tween.onFinished.AddListener(OnFinished);
                        tween.Play(forward);
                    }
                }
            }
        }
        /// <summary>
        /// Each tween calls this when it finishes, and the last one fires onFinished with current
        /// pointing at this instance. Example: three tweens set mActive to 3, and only the third
        /// callback reaches zero and invokes the listeners.
        /// </summary>
        private void OnFinished(UITweener tween)
        {
	        if (--mActive == 0 && current == null)
	        {
                current = this;
		        onFinished.Invoke();
                current = null;
	        }
        }
    }
}
