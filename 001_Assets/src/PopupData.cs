/*
 * Serializable strings that a popup view copies into its labels on Awake.
 */
using UnityEngine.UI;


[System.Serializable]
public class PopupData
{
    public string identifier;
    public string title;
    public string message;
    public string yesMessage;
    public string noMessage;
    public string closeMessage;
}
