/*
 * Fades a CanvasGroup in or out over 0.1 seconds of unscaled time, so fades still run when
 * Time.timeScale is 0. Show and Hide record the start alpha and the target, and Update
 * interpolates until the duration has passed. It then snaps to the target and deactivates the
 * object after a fade-out.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasGroupUtil : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    private const float fadeDuration = 0.1f;
    private bool isSwitchingAlphaState = false;
    private float startAlpha = 0f;
    private float targetAlpha = 0f;
    private float startFadeTime = 0f;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Update()
    {
        if (!isSwitchingAlphaState)
        {
            return;
        }

        float timePassed = Time.unscaledTime - startFadeTime;
        if (timePassed < fadeDuration)
        {
            // Halfway through, at 0.05 s, a fade from 0 to 1 gives alpha 0.5.
            float lerpRange = timePassed / fadeDuration;
            float alpha = Mathf.Lerp(startAlpha, targetAlpha, lerpRange);

            canvasGroup.alpha = alpha;
            if (targetAlpha > 0.8 && !canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = true;
            }
        }
        else
        {
            canvasGroup.alpha = targetAlpha;
            isSwitchingAlphaState = false;
            if (targetAlpha > 0.8 && !canvasGroup.blocksRaycasts)
            {
                canvasGroup.blocksRaycasts = true;
            }
            if (targetAlpha == 0)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void Hide()
    {
        isSwitchingAlphaState = true;

        startAlpha = canvasGroup.alpha;
        targetAlpha = 0f;
        startFadeTime = Time.unscaledTime;

        // Hide cuts off input at once, while after Show input is turned back on during or at the end of the fade,
        // once the target is above 0.8.
        canvasGroup.blocksRaycasts = false;
    }

    public void Show()
    {
        isSwitchingAlphaState = true;

        startAlpha = canvasGroup.alpha;
        targetAlpha = 1f;
        startFadeTime = Time.unscaledTime;

        gameObject.SetActive(true);
    }
}
