/*
 * An invisible Graphic that catches pointer, selection, move and submit events and forwards each
 * one to owningButton, so a separate area can act as that button's hit area. OnPopulateMesh clears
 * the mesh, so nothing is drawn while the Graphic can still be hit by raycasts.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonColliderUtil : Graphic, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, ISelectHandler, IDeselectHandler, IMoveHandler, IPointerClickHandler, ISubmitHandler
{
    /// <summary>
    /// Must be assigned, because every handler calls it without a null check.
    /// </summary>
    [SerializeField]
    private Button owningButton;

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        // Clearing leaves zero vertices, so no pixels render.
        vh.Clear();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        owningButton.OnDeselect(eventData);
    }

    public void OnMove(AxisEventData eventData)
    {
        owningButton.OnMove(eventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        owningButton.OnPointerEnter(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        owningButton.OnPointerExit(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        owningButton.OnPointerClick(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        owningButton.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        owningButton.OnPointerUp(eventData);
    }

    public void OnSelect(BaseEventData eventData)
    {
        owningButton.OnSelect(eventData);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        owningButton.OnSubmit(eventData);
    }

}
