/*
 * Invisible UI graphic that turns pointer and touch input into editor camera control and piece
 * placement or selection. Drags pan the editor camera so the grabbed point on the z = 0 plane
 * stays under the pointer. Pinches and the scroll wheel change a zoom level that sets the camera's
 * distance. Clicks either spawn the palette's active piece or pick the piece under the pointer.
 * The move and rotate handles forward their scroll and click events here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelEditorInput :
    Graphic,
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IScrollHandler,
    IPointerClickHandler
{
    [SerializeField]
    private LevelEditorViewController viewController;

    /// <summary>
    /// MaxZoomLevel has no initializer, so it is 0 unless set in the Inspector; zoom levels are
    /// clamped between MinZoomLevel and this value.
    /// </summary>
    [SerializeField] private float ZoomLevel = -5f,
        MinZoomLevel = -7f,
        MaxZoomLevel,
        DefaultZoomDistance = 10f,
        ZoomFactor = 1.5f;

    Vector3 beginDragPosition;
    int previousTouchCount;

    Camera cachedMainCamera;

    /// <summary>
    /// Accepts every hit inside the graphic's rectangle, while OnPopulateMesh draws nothing, so the
    /// area catches input without being visible.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        return true;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }

    protected override void Start()
    {
        base.Start();

        SetZoom(ZoomLevel);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        cachedMainCamera = Camera.main;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        beginDragPosition = GetDragPosition(eventData);
    }

    /// <summary>
    /// Returns where the pointer's ray from the main camera meets the z = 0 plane, or zero when
    /// there is no event or no camera.
    /// </summary>
    Vector3 GetDragPosition(PointerEventData eventData)
    {
        if (eventData == null)
        {
            return Vector3.zero;
        }
        if (cachedMainCamera == null)
        {
            cachedMainCamera = Camera.main;
        }

        if (cachedMainCamera == null)
        {
            return Vector3.zero;
        }

        Ray ray = cachedMainCamera.ScreenPointToRay(eventData.position);
        // Steps back along the ray by origin.z / direction.z: origin (0,0,-10) with direction
        // (0.1,0,1) gives (1,0,0).
        return ray.origin - ray.direction / ray.direction.z * ray.origin.z;

    }

    public void OnDrag(PointerEventData eventData)
    {
        // For a pinch, the change in finger spacing since the last frame, as a fraction of screen
        // height, times 10 is the zoom step. Spreading the fingers 108 pixels on a 1080-pixel
        // screen zooms in by one level.
        if (Input.touchCount == 2)
        {
            float newDist = Vector3.Distance(Input.touches[1].position, Input.touches[0].position);
            float prevDist = Vector3.Distance(
                Input.touches[1].position - Input.touches[1].deltaPosition,
                Input.touches[0].position - Input.touches[0].deltaPosition);

            float logDist = (newDist - prevDist) / viewController.EditorCamera.pixelHeight;

            Zoom(logDist * 10f);
        }
        else if( Input.touchCount < 2)
        {
            // Covers mouse drags (zero touches) and one finger. When the touch count changed since
            // the last drag event, such as a finger lifting after a pinch, the anchor is reset so
            // the camera does not jump.
            if (previousTouchCount != Input.touchCount)
            {
                // Reset drag position for each touch input
                beginDragPosition = GetDragPosition(eventData);
            }
            else
            {
                // With an unrotated camera, moving it by the gap between the anchor and the
                // current hit point brings the anchored world point back under the pointer.
                viewController.EditorCamera.transform.Translate(beginDragPosition - GetDragPosition(eventData));
            }
        }
        
        // Stored after handling so the next drag event can detect a change in finger count.
        previousTouchCount = Input.touchCount;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnScroll(PointerEventData eventData)
    {
        // Each wheel movement is rounded to a whole zoom level.
        Zoom(Mathf.RoundToInt(eventData.scrollDelta.y));
    }

    public void Zoom(float delta)
    {
        SetZoom(Mathf.Clamp(ZoomLevel + delta, MinZoomLevel, MaxZoomLevel));
    }

    public void SetZoom(float level)
    {
        ZoomLevel = level;

        Vector3 newPosition = viewController.EditorCamera.transform.position;
        // Distance grows by ZoomFactor for each level below zero. With factor 1.5 and distance 10,
        // level 0 puts the camera at z = -10 and the default level -5 puts it at about z = -75.9.
        // Only z changes, so the pan position is kept.
        newPosition.z = Mathf.Pow(ZoomFactor, -ZoomLevel) * -DefaultZoomDistance;

        viewController.EditorCamera.transform.position = newPosition;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.dragging)
        {
            // Bail if we're dragging around instead
            return;
        }

        // With a palette cell active, the click spawns that cell's piece at the clicked point on
        // the z = 0 plane. The depth -z of the camera is its distance to that plane when the
        // camera sits at negative z.
        if (viewController.ActiveCell)
        {
            Vector3 position = eventData.position;
            position.z = -cachedMainCamera.transform.position.z;
            var worldPosition = cachedMainCamera.ScreenToWorldPoint(position);
            worldPosition.z = 0f;

            TrackManager.Instance.SpawnPieceAt(viewController.ActiveCell.cachedPiece.pieceRef, worldPosition);
        }
        else
        {
            // Select an object that we hit
            foreach (Piece block in Piece.Blocks)
            {
                // If we hit something
                if (Piece.Selected != block && block.IntersectsRay(viewController.EditorCamera.ScreenPointToRay(eventData.pressPosition)))
                {
                    // The first hit in Blocks order wins, tested at the press position. The
                    // selected piece is skipped, so clicking it again picks another piece beneath
                    // it or clears the selection.
                    Piece.Selected = block;

                    if (Piece.Selected.Persistent == false)
                    {
                        // Persistent pieces can still be selected but never get the delete button.
                        viewController.DeleteButton.SetActive(true);
                    }

                    return; // Bail
                }
                
            }

            // Didn't select anything, so clear the current selection
            Piece.Selected = null;
            viewController.DeleteButton.SetActive(false);
        }
    }
}
