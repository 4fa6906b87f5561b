// Stand-in for the native store-review bridge (NativeReviewRequest): the request is written to the log.
using UnityEngine;

public static class NativeReviewRequest
{
    public static void RequestReview()
    {
        Debug.Log("NativeReviewRequest (stand-in): store review requested");
    }
}
