/*
 * Shows a level gate panel with the current and required level and animates it in and out through
 * the base view transitions; IsShowing stays true from StartTransitionIn until OnFinishedOut hides
 * the object.
 */
using FENRIREX;

using UnityEngine;
using UnityEngine.UI;

public class LevelGateViewController: TSViewController {
    public bool IsShowing { get; private set; }

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Text textCurrentLevel, textRequiredLevel;

    public void StartTransitionIn(int currentLevel, int requiredLevel) {
        IsShowing = true;
        textCurrentLevel.text = currentLevel.ToString();
        textRequiredLevel.text = requiredLevel.ToString();

        canvasGroup.alpha = 1;

        StartTransitionIn(true);
    }

    public void StartTransitionOut() {
        StartTransitionOut(true);
    }

    public void OnFinishedOut() {
        IsShowing = false;
        gameObject.SetActive(false);
    }
}
