using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Is added to every Gameobject that needs to be localized. f.i. a text component.
/// </summary>
public class TSLabelLocalization : MonoBehaviour
{
	public static readonly Color selectedLabelColor = new Color((219f / 255f),(188f / 255f),(60f / 255f));
	public static readonly Color disabledLabelColor = new Color(1,1,1,0.5f);

	public int fontIndex;
	public int maxCharacters;
	public string key = string.Empty;
	public bool localizeAutomatically = true;
	public bool forceUppercase;

	private Text text;
	private TSLocalization TSLocalization;

    /// <summary>
    /// Sets the text/font of the selected gameobject if everything is valid
    /// </summary>
	private void Start()
	{
		TSLocalization = TSLocalization.Instance;

		if (!TSLocalization.IsLocalizationEnabled || !TSLocalization.IsLanguagesSet)
		{
			text = gameObject.GetComponent<Text>();
			if (text != null)
			{
				TSLocalization.OnLocalizationUpdated += UpdateText;
			}
			return;
		}

		text = gameObject.GetComponent<Text>();
		
		if (text == null)
		{
			Debug.LogError("Could not find Text component on object named: " + gameObject.name);
			return;
		}

		if (!string.IsNullOrEmpty(key))
		{
			SetText(text, key);
		}

		if (fontIndex > -1)
		{
			SetLabelFont(text);
		}

		TSLocalization.OnLocalizationUpdated += UpdateText;
	}

    //stops listening for localization updates
	private void OnDestroy()
	{
		if (TSLocalization != null)
		{
			TSLocalization.OnLocalizationUpdated -= UpdateText;
		}
	}

    /// <summary>
    /// Updates the texts if everything is okay
    /// </summary>
	private void UpdateText()
	{
		if (!TSLocalization.IsLocalizationEnabled)
		{
			return;
		}

		SetLabelFont(text);

		if (text != null && !string.IsNullOrEmpty(key))
		{
			SetText(text, key);
		}
	}

    /// <summary>
    /// Sets the actual text
    /// </summary>
    /// <param name="text"></param>
    /// <param name="key"></param>
	private void SetText(Text text, string key)
	{
		if (!TSLocalization.IsLocalizationEnabled)
		{
			string clampedText = ClampText(key);
			if (forceUppercase)
			{
				clampedText = clampedText.ToUpper();
			}
			text.text = clampedText;
			return;
		}

		if (localizeAutomatically)
		{
			string value = TSLocalization.GetTranslation(key);
			if (forceUppercase)
			{
				value = value.ToUpper();
			}
			text.text = value;
		}
	}

    //clamps the text and used in SetText()
	private string ClampText(string text)
	{
		if (text.Length > maxCharacters)
		{
			Debug.LogWarning("Translation is larger than the maximum amount of characters! Cutting off text, the key = " + key);
			text = text.Substring(0, maxCharacters);
		}
		return text;
	}

    /// <summary>
    /// Sets the font of the gameobject
    /// </summary>
    /// <param name="text"></param>
	private void SetLabelFont(Text text)
	{
		Font font =  TSLocalization.GetFont(text.fontSize);

		if (font == null)
		{
			return;
		}
		text.font = font;
	}
}
