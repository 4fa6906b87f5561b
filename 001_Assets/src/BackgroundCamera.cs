using UnityEngine;

/// <summary>
/// Camera of the background scenery: follows the main camera, shifted down by the track's height
/// gain in endless mode (Offset) and never lower than the background's ground (VerticalLimit).
/// </summary>
public class BackgroundCamera : SingleSceneSingleton<BackgroundCamera> {
    /// <summary>
    /// Lowest height the camera may take (the background's ground).
    /// </summary>
    public float VerticalLimit { get; set; }

    /// <summary>
    /// Height the track has gained in endless mode; the background keeps to the track's start.
    /// </summary>
    public Vector3 Offset { get; set; }

    private void LateUpdate () {
        if (!SingleSceneSingleton<LevelManager>.Exists || !SingleSceneSingleton<LevelManager>.Instance.MainCamera)
            return;

        Transform mainCamera = SingleSceneSingleton<LevelManager>.Instance.MainCamera.transform;
        Vector3 position = mainCamera.position - Offset;
        position.y = Mathf.Max(position.y, VerticalLimit);
        transform.localPosition = position;
        transform.rotation = mainCamera.rotation;
    }
}
