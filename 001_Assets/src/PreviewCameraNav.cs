/*
 * Invisible UI hit area that turns pointer drags into camera moves. Plain drags pan the camera,
 * and drags with left Shift held move it along its local z axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class PreviewCameraNav : Graphic, IDragHandler {
    [SerializeField]
    private float panFactor;
    [SerializeField]
    private float zoomFactor;
    [SerializeField]
    private Camera Camera;

    /// <summary>
    /// Accepting every ray lets this meshless graphic take drags wherever the raycaster tests it.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera) {
        return true;
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }

    public void OnDrag(PointerEventData eventData) {
        if (Input.GetKey(KeyCode.LeftShift)) {
            Camera.transform.localPosition += new Vector3(0, 0, eventData.delta.y) * zoomFactor;
        } else {
            Camera.transform.localPosition -= new Vector3(eventData.delta.x, eventData.delta.y, 0) * panFactor;
        }
    }
}
