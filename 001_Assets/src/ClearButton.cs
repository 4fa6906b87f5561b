/*
 * Clicking this UI element clears the track through the track manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClearButton : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        TrackManager.Instance.Clear();
    }
}
