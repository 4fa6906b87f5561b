/*
 * Sets the EventSystem's drag threshold from a physical distance, so a drag needs the same finger
 * travel at any screen density.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MobileDragTreshold : MonoBehaviour
{
    private const float inchToCm = 2.54f;

    [SerializeField]
    private EventSystem eventSystem;

    [SerializeField]
    private float dragThresholdCM = 0.5f;

    void Start()
    {
        if(eventSystem == null)
        {
            eventSystem = GetComponent<EventSystem>();
        }

        SetDragThreshold();
    }

    private void SetDragThreshold()
    {
        if(eventSystem != null)
        {
            // Converts centimetres to pixels through dpi. At 320 dpi, 0.5 × 320 / 2.54 ≈ 62.99,
            // which truncates to 62. An unknown dpi of 0 keeps the existing threshold.
            if(Screen.dpi > 0)
            {
                eventSystem.pixelDragThreshold = (int)( dragThresholdCM * Screen.dpi / inchToCm );
            }
        }
    }
}
