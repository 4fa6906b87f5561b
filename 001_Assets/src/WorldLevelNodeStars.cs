/*
 * Lights a row of stars: Stars set to n turns the first n star objects on and the rest off, e.g. 2
 * of 3 lights indices 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class WorldLevelNodeStars : MonoBehaviour
{
    public int Stars
    {
        get
        {
            return _stars;
        }

        set
        {
            if (_stars == value)
            {
                return;
            }

            _stars = value;
            OnValidate();
        }
    }

    [SerializeField]
    private WorldLevelNodeStar[] StarObjects;

    [SerializeField]
    private CanvasGroup CanvasGroup;

    private int _stars = -1;

    private void OnValidate()
    {
        for (int i = 0; i < StarObjects.Length; i++)
        {
            if (StarObjects[i])
            {
                StarObjects[i].On = i < _stars;
            }
        }

        if (CanvasGroup)
        {
            // -1, the initial value, hides the whole group through alpha 0; 0 shows the group with
            // every star off.
            CanvasGroup.alpha = (_stars == -1) ? 0 : 1;
        }
    }
}
