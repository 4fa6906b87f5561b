/*
 * Keeps a clamped target position and eases the camera toward it each frame through a smoothed
 * intermediate target. An instant set snaps both the camera and the smoothed target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class WorldCamera : SingleSceneSingleton<WorldCamera>
{
    [SerializeField]
    private Vector3 BoundsLower = Vector3.zero;

    [SerializeField]
    public Vector3 BoundsUpper = Vector3.zero;

    [SerializeField]
    private float Smoothing;
    private Vector3 targetPositionSmooth;
    private Vector3 targetPosition;

    protected override void Awake()
    {
        SetInstance(this);
    }

    private void Start()
    {
    }

    public void SetTarget(Vector3 pos, bool instant = false)
    {
        // Each axis is clamped separately; with both bounds left at zero, every target clamps to
        // the origin.
        targetPosition.x = Mathf.Clamp(pos.x, BoundsLower.x, BoundsUpper.x);
        targetPosition.y = Mathf.Clamp(pos.y, BoundsLower.y, BoundsUpper.y);
        targetPosition.z = Mathf.Clamp(pos.z, BoundsLower.z, BoundsUpper.z);
     
        if (instant)
        {
            transform.localPosition = targetPositionSmooth = targetPosition;
        }
    }

    public void MoveTarget(Vector3 delta, bool instant = false)
    {
        SetTarget(targetPosition + delta, instant);
    }

    void Update()
    {
        // 1 - 2^(-dt/Smoothing) closes half the remaining gap every Smoothing seconds at any frame
        // rate, e.g. Smoothing 0.2 and dt 0.2 give 0.5.
        float lerpFactor = (1 - Mathf.Pow(2, -Time.deltaTime / Smoothing));
        targetPositionSmooth = Vector3.Lerp(targetPositionSmooth, targetPosition, lerpFactor);
        transform.localPosition = Vector3.Lerp(transform.localPosition, targetPositionSmooth, lerpFactor);
    }
}
