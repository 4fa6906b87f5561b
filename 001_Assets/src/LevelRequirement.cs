/*
 * Shows a required level number in a UI text. Setting LevelRequired rewrites the text at once, and
 * Start writes it again, so a value set before the object starts still appears.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public sealed class LevelRequirement : MonoBehaviour
{
    [SerializeField] private Text levelTextGraphic;

    public string Identifier;

    public int LevelRequired
    {
        get
        {
            return _levelRequired;
        }
        set
        {
            _levelRequired = value;
            UpdateText();
        }
    }

    private int _levelRequired;

    private void Start()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        levelTextGraphic.text = _levelRequired.ToString();
    }
}
