/*
 * Renders thumbnails of ride prefabs in a batch. Each ride is spawned, framed by moving Pivot to
 * the centre of its combined renderer bounds and backing the camera off to fit them, then captured
 * after a short delay and destroyed. Prefabs without a Ride component are logged and skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


public sealed class RenderRides : MonoBehaviour {
    [SerializeField]
    private GameObject[] Rides;
    [SerializeField]
    private Transform Pivot;
    [SerializeField]
    private Camera Camera;

    void Start() {
        StartCoroutine(Render());
    }

    private System.Collections.IEnumerator Render() {
        for (int i = 0; i < Rides.Length; i++) {
            GameObject newRide = Instantiate(Rides[i]);
            MeshRenderer[] renderers = newRide.GetComponentsInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] skinnedMeshRenderers = newRide.GetComponentsInChildren<SkinnedMeshRenderer>();
            Ride rideComponent = newRide.GetComponent<Ride>();
            if (rideComponent == null) {
                Debug.LogError("Ńo ride component was foound in this ride! ");
                Destroy(newRide);
                continue;
            }
            rideComponent.FollowingCamera = null;

            Bounds newBounds = new Bounds();
            // Mesh renderers are preferred, and skinned meshes are used only when there are none.
            // With neither kind, the bounds stay empty at the origin.
            if (renderers.Length > 0) {
                newBounds = renderers[0].bounds;
                for (int j = 1; j < renderers.Length; j++) {
                    newBounds.Encapsulate(renderers[j].bounds);
                }
            } else if (skinnedMeshRenderers.Length > 0) {
                newBounds = skinnedMeshRenderers[0].bounds;
                for (int j = 1; j < skinnedMeshRenderers.Length; j++) {
                    newBounds.Encapsulate(skinnedMeshRenderers[j].bounds);
                }
            }

            float radius = newBounds.extents.magnitude;
            Pivot.position = newBounds.center;
            // The distance is radius divided by half the field of view in radians. For a radius of
            // 2 and a 60 degree FOV that is 2 / 0.5236, about 3.82 units back along local z.
            Camera.transform.localPosition = Vector3.back * radius / (Mathf.Deg2Rad * Camera.fieldOfView / 2f);

            yield return CoroutineUtil.WaitForSeconds(0.5f);
            MakeSnapShot(Rides[i].name);
            yield return CoroutineUtil.WaitForSeconds(0.1f);
            Destroy(newRide);
        }
    }

    private void MakeSnapShot(string name) {
        string path = Path.Combine(Application.persistentDataPath, string.Format("{0}.png", name));
        ScreenCapture.CaptureScreenshot(path, 1);
        Debug.LogFormat("Screenshot saved at \"{0}\"", path);
    }
}
