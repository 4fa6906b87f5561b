// Stand-in for the tweening library's UITweener: a tween that runs its factor over its duration in simulated time and reports when done.
using System;
using AnimationOrTween;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// While enabled, Update moves tweenFactor from 0 to 1 (forward) or 1 to 0 (reverse) over
/// duration seconds of unscaled simulated time, after delay seconds. At the end the tweener
/// disables itself and invokes onFinished once; the listeners added before are then dropped
/// (they are one-shot, so a player that adds its listener on every play is called once a play).
/// Nothing is animated: the factor is the whole state.
/// </summary>
public class UITweener : MonoBehaviour
{
    [Serializable]
    public class FinishedEvent : UnityEvent<UITweener>
    {
    }

    public float delay;

    public float duration = 1f;

    public FinishedEvent onFinished = new FinishedEvent();

    private float factor;

    private float delayLeft;

    private Direction playDirection = Direction.Forward;

    public Direction direction
    {
        get { return playDirection; }
    }

    public float tweenFactor
    {
        get { return factor; }
        set { factor = Mathf.Clamp01(value); }
    }

    private void OnEnable()
    {
        delayLeft = delay;
    }

    private void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        if (delayLeft > 0f)
        {
            delayLeft -= deltaTime;
            if (delayLeft > 0f)
            {
                return;
            }
            deltaTime = -delayLeft;
        }

        float step = duration > 0f ? deltaTime / duration : 1f;
        factor = Mathf.Clamp01(factor + (playDirection == Direction.Forward ? step : -step));

        bool done = playDirection == Direction.Forward ? factor >= 1f : factor <= 0f;
        if (done)
        {
            enabled = false;
            onFinished.Invoke(this);
            onFinished.RemoveAllListeners();
        }
    }

    public void Play(bool forward)
    {
        playDirection = forward ? Direction.Forward : Direction.Reverse;
        delayLeft = delay;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    /// <summary>Plays the other way from the current direction.</summary>
    public void Toggle()
    {
        Play(playDirection != Direction.Forward);
    }

    /// <summary>Puts the factor back at the start of the current direction.</summary>
    public void ResetToBeginning()
    {
        factor = playDirection == Direction.Forward ? 0f : 1f;
        delayLeft = delay;
    }

    /// <summary>Resets to the start; with stopTween (the default) the tween also stops.</summary>
    public void ResetToBeginningManual(bool stopTween = true)
    {
        ResetToBeginning();
        if (stopTween)
        {
            enabled = false;
        }
    }
}
