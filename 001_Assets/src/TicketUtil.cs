/*
 * The "not enough tickets" choice: popup PopupMoreTickets (MoreTicketsPopupController) offers a
 * rewarded video (Yes), the store (No) or cancel (Close). Without a video available the video
 * choice reports an unwatched video, so the caller asks for ad availability again.
 */
using System;

public static class TicketUtil
{
    public const string C_POPUP_MORE_TICKETS = "PopupMoreTickets";

    public static void HandleNotEnoughTickets(bool adAvailable, Action<bool> onVideoWatched, Action onGoToStore, Action onCancel = null)
    {
        PopupUtil.Show(C_POPUP_MORE_TICKETS, true,
            () =>
            {
                if (!adAvailable)
                {
                    if (onVideoWatched != null)
                    {
                        onVideoWatched(false);
                    }
                    return;
                }

                FabricEvents.LogShowVideoAdEvent(SpilWalletUtil.Reason_NotEnoughTickets);
                SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, success =>
                {
                    if (onVideoWatched != null)
                    {
                        onVideoWatched(success);
                    }
                });
            },
            () =>
            {
                if (onGoToStore != null)
                {
                    onGoToStore();
                }
            },
            () =>
            {
                if (onCancel != null)
                {
                    onCancel();
                }
            });
    }
}
