/*
 * Screen-space gizmo holding the move and rotate handles, which follows the selected piece. After
 * each frame's updates it moves to the piece's pivot projected to screen coordinates and turns to
 * the piece's local z angle. It also hides the rotate handle for pieces that cannot rotate. Show
 * and Hide switch the whole group's visibility and input together.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class Manipulator : SingleSceneSingleton<Manipulator>
{
    public MoveHandle MoveHandle;
    public RotateHandle RotateHandle;

    private CanvasGroup canvasGroup;

    private Camera cachedMainCamera;

    protected override void Awake()
    {
        SetInstance(this);
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        cachedMainCamera = Camera.main;
    }

    /// <summary>
    /// Runs in LateUpdate so it reflects piece moves made during this frame's updates; with no
    /// selection it stays where it last was.
    /// </summary>
    public void LateUpdate()
    {
        if (Piece.Selected != null)
        {
            if (cachedMainCamera == null)
            {
                cachedMainCamera = Camera.main;
            }

            if (cachedMainCamera == null)
            {
                return;
            }

            // Screen depth is dropped so the UI element lies flat at the pivot's pixel position.
            Vector3 position = cachedMainCamera.WorldToScreenPoint(Piece.Selected.PivotPosition);
            position.z = 0f;
            transform.position = position;

            transform.rotation = Quaternion.Euler(0f, 0f, Piece.Selected.transform.localRotation.eulerAngles.z);

            // Only alpha changes, so the hidden rotate handle still receives input; its own drag
            // handlers check rotatable and ignore the drag.
            RotateHandle.CanvasGroup.alpha = (Piece.Selected.rotatable == false) ? 0f : 1f;
        }
    }

    public void Show()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        canvasGroup.alpha = 1f;
    }

    public void Hide()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        canvasGroup.alpha = 0f;
    }
}
