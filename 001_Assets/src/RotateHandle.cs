/*
 * Handle button that turns the selected piece around its pivot as the pointer is dragged around
 * the handle. The drag start records the piece's angle, the pointer's angle about the handle and
 * the pivot's world position. Each drag event adds the pointer's swept angle to the start angle,
 * optionally snaps it, and shifts the piece so the pivot stays put. Pieces not marked rotatable
 * are ignored, and scroll and click events go to the editor input area.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RotateHandle : 
    Button, 
    IBeginDragHandler, 
    IDragHandler, 
    IEndDragHandler,
    IScrollHandler,
    IPointerClickHandler
{
    [SerializeField]
    private LevelEditorViewController viewController;

    [SerializeField]
    private float Snap;

    /// <summary>
    /// startBlockAngle is in degrees and startAngle in radians; snappedAngle holds the last angle
    /// applied to the piece.
    /// </summary>
    float startBlockAngle;
    float startAngle;
    float snappedAngle;

    Vector3 pivotWorldPosition;

    public CanvasGroup CanvasGroup;

	public void OnBeginDrag(PointerEventData eventData)
    {
        if (Piece.Selected == null || Piece.Selected.rotatable == false)
        {
            return;
        }

        startBlockAngle = Piece.Selected.transform.rotation.eulerAngles.z;
        // Angle of the press point around the handle's position, measured with Atan2.
        startAngle = Mathf.Atan2(eventData.pressPosition.y - transform.position.y, eventData.pressPosition.x - transform.position.x);

        pivotWorldPosition = Piece.Selected.PivotPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Piece.Selected == null || Piece.Selected.rotatable == false)
        {
            return;
        }

        float newAngle = Mathf.Atan2(eventData.position.y - transform.position.y, eventData.position.x - transform.position.x);
        // The swept angle is converted to degrees and added to the piece's start angle.
        float finalAngle = startBlockAngle + (newAngle - startAngle) * Mathf.Rad2Deg;

        if (Snap != 0f)
        {
            // With Snap 15, a start of 30 degrees and a sweep of 0.4 radians (about 22.9 degrees),
            // 52.9 rounds to 60.
            finalAngle = Mathf.Round(finalAngle / Snap) * Snap;
        }

        // The piece changes only when the snapped angle changes, so pointer moves within one snap
        // step do nothing.
        if (snappedAngle != finalAngle)
        {
            snappedAngle = finalAngle;
            Piece.Selected.transform.rotation = Quaternion.Euler(0f, 0f, snappedAngle);
            // Rotation turns the piece about its transform origin, which moves the pivot; shifting
            // by the pivot's drift puts the pivot back at its recorded position.
            Piece.Selected.transform.position -= Piece.Selected.PivotPosition - pivotWorldPosition;
            Piece.Selected.Disconnect();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Piece.Selected == null || Piece.Selected.rotatable == false)
        {
            return;
        }

        // The transform data is committed once, when the drag ends.
        Piece.Selected.UpdateTransformData();
    }

    public void OnScroll(PointerEventData eventData)
    {
        viewController.InputArea.OnScroll(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        viewController.InputArea.OnPointerClick(eventData);
    }
}
