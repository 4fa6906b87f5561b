/*
 * Clicking this UI element deletes the currently selected piece.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DeleteButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Piece.DeleteSelected();
    }
}
