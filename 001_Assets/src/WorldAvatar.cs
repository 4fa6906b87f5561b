/*
 * Moves the avatar along a parabolic hop run as a coroutine, cancelling any hop in flight and
 * starting from the avatar's current position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldAvatar : SingleSceneSingleton<WorldAvatar>
{
    [SerializeField]
    private float JumpHeight;

    [SerializeField]
    private float JumpDuration;

    private Coroutine ActiveJump;

    protected override void Awake()
    {
        SetInstance(this);
    }

    public void JumpTo(Vector3 pos, bool instant = false)
    {
        if (ActiveJump != null)
        {
            StopCoroutine(ActiveJump);
        }


        ActiveJump = StartCoroutine(Jump(transform.position, pos, JumpHeight, !instant ? JumpDuration : 0));
    }

    IEnumerator Jump(Vector3 start, Vector3 end, float height, float duration)
    {
        var startTime = Time.time;

        float jumpTime = 0;
        do
        {
            // A zero duration, used for instant jumps, sets t to 1 on the first pass; the do-while
            // still places the avatar once.
            if (duration > 0)
            {
                jumpTime = Mathf.Min((Time.time - startTime) / duration, 1);
            }
            else
            {
                jumpTime = 1;
            }

            Vector3 newPos = Vector3.Lerp(start, end, jumpTime);
            // Adds 4*h*t*(1-t), which is zero at both ends and equals the jump height at t = 0.5.
            newPos.y += jumpTime * (1 - jumpTime) * 4 * height;

            transform.position = newPos;
            yield return null;
        } while (jumpTime < 1);
    }
}
