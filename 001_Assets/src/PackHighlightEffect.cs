/*
 * The highlight around a pack cell: the effect objects are the children of this component's
 * object. They show while the component is enabled (the cell's pack asks for a highlight) and
 * highlights are switched on globally with SetHighlightEffect; screens that cover the cells switch
 * them off meanwhile.
 */
using UnityEngine;

public class PackHighlightEffect : MonoBehaviour
{
    private static bool highlightEffectActive = true;

    public static void SetHighlightEffect(bool active)
    {
        highlightEffectActive = active;
    }

    private void OnEnable()
    {
        ShowEffects(highlightEffectActive);
    }

    private void OnDisable()
    {
        ShowEffects(false);
    }

    private void Update()
    {
        ShowEffects(highlightEffectActive);
    }

    private void ShowEffects(bool show)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject effect = transform.GetChild(i).gameObject;
            if (effect.activeSelf != show)
            {
                effect.SetActive(show);
            }
        }
    }
}
