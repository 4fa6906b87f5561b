/*
 * A prefab of tweens (UITweener components on it and its children) that a TSPlayableTweenObject
 * instantiates under its effects group's target. Init stops the tweens; PlayInternal plays them
 * all in the fab's direction (Reverse flips the requested direction, Toggle toggles each tween).
 * The component is enabled while a tween is running and disables itself once all have finished,
 * which is what IsFinished and the group's "enabled" check read. ResetTween puts the tweens back
 * at their beginning and stops them.
 */
using AnimationOrTween;
using UnityEngine;

namespace FENRIREX
{
    public class TSTweenFab : MonoBehaviour
    {
        private Direction direction = Direction.Forward;

        private UITweener[] tweeners;

        public bool IsFinished
        {
            get
            {
                UITweener[] all = Tweeners;
                for (int i = 0; i < all.Length; i++)
                {
                    if (all[i] != null && all[i].enabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private UITweener[] Tweeners
        {
            get
            {
                if (tweeners == null)
                {
                    tweeners = GetComponentsInChildren<UITweener>(true);
                }
                return tweeners;
            }
        }

        public void Init(TSEffectsGroup owner, Direction playDirection)
        {
            direction = playDirection;
            tweeners = GetComponentsInChildren<UITweener>(true);
            for (int i = 0; i < tweeners.Length; i++)
            {
                tweeners[i].enabled = false;
            }
            enabled = false;
        }

        public void PlayInternal(TweenAction action, bool forward)
        {
            switch (action)
            {
                case TweenAction.Play:
                    Play(forward);
                    break;
            }
        }

        public void ResetTween()
        {
            UITweener[] all = Tweeners;
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] != null)
                {
                    all[i].ResetToBeginning();
                    all[i].enabled = false;
                }
            }
            enabled = false;
        }

        private void Play(bool forward)
        {
            if (direction == Direction.Reverse)
            {
                forward = !forward;
            }

            enabled = true;
            UITweener[] all = Tweeners;
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i] == null)
                {
                    continue;
                }
                if (direction == Direction.Toggle)
                {
                    all[i].Toggle();
                }
                else
                {
                    all[i].Play(forward);
                }
            }
        }

        private void Update()
        {
            if (IsFinished)
            {
                enabled = false;
            }
        }
    }
}
