/*
 * Sizes its own RectTransform to match a child's. At Start it switches to pivotOne, zeroes the
 * horizontal anchored position and copies the child's sizeDelta, then moves to pivotTwo through
 * SetPivot.
 */
using UnityEngine;

public class FitToChild : MonoBehaviour
{
    [SerializeField]
    RectTransform child;

    [SerializeField]
    Vector2 pivotOne = Vector2.zero;

    [SerializeField]
    Vector2 pivotTwo = Vector2.zero;

    void Start()
    {
        RectTransform recTr = GetComponent<RectTransform>();
        recTr.pivot = pivotOne;
        recTr.anchoredPosition = new Vector2(0, recTr.anchoredPosition.y);
        recTr.sizeDelta = child.sizeDelta;
        SetPivot(recTr, pivotTwo);
    }

    /// <summary>
    /// Changes the pivot without moving the rect on screen. For a 200×100 rect going from pivot
    /// (0,0) to (0.5,0.5), deltaPivot is (-0.5,-0.5), so localPosition gains (100,50).
    /// </summary>
    public static void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        if(rectTransform == null)
        {
            return;
        }

        Vector2 size = rectTransform.rect.size;
        Vector2 deltaPivot = rectTransform.pivot - pivot;
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }
}
