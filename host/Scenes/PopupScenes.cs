// PopupScene: the popup controller and its popups, one object each named after the identifier the
// code shows it by (PopupUtil.Show), inactive until shown.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Builds PopupScene, which the race scenes load additively: one inactive popup object for each
/// identifier, all kept under a single PopupController.
/// </summary>
public static class PopupScenes
{
    /// The identifiers the code shows, and the popup class each one is.
    public static readonly Dictionary<string, Type> Popups = new Dictionary<string, Type>
    {
        { "error_nointernet", typeof(PopupViewController) },
        { "error_generic", typeof(PopupViewController) },
        { "PopupMoreTickets", typeof(MoreTicketsPopupController) },
        { "PopupMaxTickets", typeof(PopupViewController) },
        { "purchase_notenoughdiamonds", typeof(PopupViewController) },
        { "purchase_notenoughgold", typeof(PopupViewController) },
        { "PopupMoreStars", typeof(PopupViewController) },
        { "PopupPlayLevelBefore", typeof(PopupViewController) },
        { "PopupSkipTutorial", typeof(PopupViewController) },
        { "PopupRateLevel", typeof(PopupViewController) },
        { "PopupLevelSaved", typeof(PopupViewController) },
        { "PopupUCLAppUpdate", typeof(PopupViewController) },
        { "share_warning", typeof(PopupViewController) },
        { "levelcreator_downloading", typeof(TemporaryPopupViewController) },
        { "levelcreator_invalidkey", typeof(PopupViewController) },
        { "levelcreator_levelnotfound", typeof(PopupViewController) },
        { "social_logging_in", typeof(TemporaryPopupViewController) },
        { "facebook_login_success", typeof(PopupViewController) },
        { "facebook_login_failed", typeof(PopupViewController) },
        { "FacebookConnectRewardPreview", typeof(FacebookConnectRewardsPopupController) },
        { "FacebookConnectRewardGive", typeof(FacebookConnectRewardsPopupController) },
        { "iap_error_existingpurchasepending", typeof(PopupViewController) },
        { "iap_error_productunavailable", typeof(PopupViewController) },
        { "iap_error_purchasingunavailable", typeof(PopupViewController) },
        { "iap_error_savefailed", typeof(PopupViewController) },
    };

    public static void Register()
    {
        // The name must match the one the other scenes load ("PopupScene"), or the engine finds no
        // builder for it.
        Engine.RegisterScene("PopupScene", Build);
    }

    static void Build()
    {
        var controller = Make<PopupController>();
        // Every popup object is parented here, and the controller gets this object as its
        // popupContainer.
        var container = Make<RectTransform>("PopupContainer", controller);
        var collection = new List<PopupController.IdentifiablePopup>();
        // Popups has unique keys, so each identifier yields exactly one object and one collection
        // entry.
        foreach (var entry in Popups)
        {
            // The key is used as the object's name, the popupData identifier and title, and the
            // collection identifier, so "error_generic" is reachable by that one string
            // everywhere.
            var go = new GameObject(entry.Key, typeof(RectTransform));
            go.transform.SetParent(container.transform, false);
            // Inactive before its component is added, so Awake runs when it is shown, with its data.
            go.SetActive(false);
            // AddComponent takes the mapped Type, and the cast throws InvalidCastException unless
            // that type is PopupViewController or derives from it.
            var popup = (PopupViewController)go.AddComponent(entry.Value);
            // The title starts as the identifier text itself.
            popup.popupData = new PopupData { identifier = entry.Key, title = entry.Key };
            collection.Add(new PopupController.IdentifiablePopup { identifier = entry.Key, popup = popup });
        }
        // Set only after the loop, so the controller receives the complete list.
        controller.Set("popupContainer", container.gameObject).Set("popupCollection", collection);
        // Runs last, once every popup object exists under the container.
        Engine.FillPlaceholders();
    }
}
