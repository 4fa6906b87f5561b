/*
 * Maps keyboard keys, plus the first joystick's first button for powerups, to game actions,
 * polling Unity's Input afresh each time a property is read.
 */
using UnityEngine;

public class UphillRushActionSet
{
    /// <summary>
    /// GetKeyDown is true only in the frame the key goes down, while the rotate and move properties
    /// use GetKey and stay true while the key is held.
    /// </summary>
    public bool MenuPressed
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }
    }

    public bool ActivatePowerupPressed
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Joystick1Button0);
        }
    }

    public bool RotateLeftPress
    {
        get
        {
            return Input.GetKey(KeyCode.LeftArrow);
        }
    }

    public bool RotateRightPress
    {
        get
        {
            return Input.GetKey(KeyCode.RightArrow);
        }
    }

    public bool MoveForwardPressed
    {
        get
        {
            return Input.GetKey(KeyCode.UpArrow);
        }
    }

    public bool MoveBackwardPressed
    {
        get
        {
            return Input.GetKey(KeyCode.DownArrow);
        }
    }
    
    
    /// <summary>
    /// Returns the key unchanged instead of looking up any text.
    /// </summary>
    public class TempLocalization
    {
        public static string GetTranslation(string key)
        {
            return key;
        }
    }
}
