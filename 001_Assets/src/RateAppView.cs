using UnityEngine;

/// <summary>
/// The store's own rating view. The in-app review sheet exists on iOS only; elsewhere the rate
/// popup keeps its own store buttons.
/// </summary>
public static class RateAppView
{
    public static bool IsNewRatingSupported()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static void OpenRateAppView()
    {
        NativeReviewRequest.RequestReview();
    }
}
