/*
 * Switches one star between its on and off image. With ExecuteInEditMode and OnValidate, editing
 * _On in the Inspector updates the images in the editor, and the On setter reuses it on change.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class WorldLevelNodeStar : MonoBehaviour
{
    public bool On
    {
        get { return _On; }

        set
        {
            if (_On == value)
            {
                return;
            }

            _On = value;
            OnValidate();
        }
    }

    [SerializeField]
    private bool _On;

    [SerializeField]
    private Image ImageOn;

    [SerializeField]
    private Image ImageOff;

    private void OnValidate()
    {
        if (ImageOn)
        {
            ImageOn.enabled = _On;
        }

        if (ImageOff)
        {
            ImageOff.enabled = !_On;
        }
    }
}
