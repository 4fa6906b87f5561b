/*
 * Handle button that drags the selected piece across the level. At drag start it records the
 * piece's position. Each drag event places the piece at that start offset by the world distance
 * between the press point and the current pointer, and the drag end commits the transform. Scroll
 * and click events are passed on to the editor input area, so the handle does not block zooming or
 * selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MoveHandle : 
    Button, 
    IBeginDragHandler, 
    IDragHandler, 
    IEndDragHandler,
    IScrollHandler,
    IPointerClickHandler
{
    [SerializeField]
    private LevelEditorViewController viewController;

    /// <summary>
    /// World position of the piece when the drag began; every drag event is measured from it and
    /// the press point, so rounding errors do not accumulate.
    /// </summary>
    Vector3 startBlockPosition;

    Camera cachedMaincamera;

    protected override void OnEnable()
    {
        base.OnEnable();
        cachedMaincamera = Camera.main;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        SetStartDragPos(false);
    }

    /// <summary>
    /// With pivot true the anchor is the piece's pivot rather than its transform origin; nothing is
    /// recorded without a selection.
    /// </summary>
    public void SetStartDragPos(bool pivot)
    {
        if (Piece.Selected == null)
        {
            return;
        }

        if (pivot)
        {
            startBlockPosition = Piece.Selected.PivotPosition;
        }
        else
        {
            startBlockPosition = Piece.Selected.transform.position;
        }

    }

    /// <summary>
    /// Lets a caller set the anchor to any world point directly.
    /// </summary>
    public void SetStartDragPos(Vector3 worldPosition)
    {
        startBlockPosition = worldPosition;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData == null || cachedMaincamera == null || Piece.Selected == null)
        {
            return;
        }

        Vector3 a = (Vector3)eventData.pressPosition;
        Vector3 b = (Vector3)eventData.position;

        Vector3 cameraPosition = cachedMaincamera.transform.position;
        // Both screen points get the same depth, so the world delta depends only on how far the
        // pointer moved from where it was pressed; that delta is subtracted from the anchor.
        a.z = cameraPosition.z;
        b.z = cachedMaincamera.transform.position.z;

        Vector3 delta = cachedMaincamera.ScreenToWorldPoint(b) - cachedMaincamera.ScreenToWorldPoint(a);
        Piece.Selected.transform.position = startBlockPosition - delta;
        // PostTransform runs after every move, while UpdateTransformData is left for the drag end.
        Piece.Selected.PostTransform();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (Piece.Selected == null)
        {
            return;
        }

        Piece.Selected.UpdateTransformData();
    }

    public void OnScroll(PointerEventData eventData)
    {
        viewController.InputArea.OnScroll(eventData);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base call keeps the button's own click behaviour before the event is forwarded for
        // selection.
        base.OnPointerClick(eventData);
        viewController.InputArea.OnPointerClick(eventData);
    }
}
