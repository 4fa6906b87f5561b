/*
 * When selected, it tints selectionObject. Past the null guard the condition is always true, so
 * selectedColor is the colour applied.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSelectionColourer : MonoBehaviour, ISelectHandler 
{
    public CanvasRenderer selectionObject;
    public Color normalColor = Color.blue;
    public Color selectedColor = Color.blue;

	public void OnSelect(BaseEventData eventData) 
    {
        if (selectionObject == null) return;
        selectionObject.SetColor(selectionObject ? selectedColor : normalColor);
    }
}
