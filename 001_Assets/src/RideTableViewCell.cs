/*
 * Draws one row of the ride list. The row is either a ride or, when cellPackIndex is not -1, an
 * IAP pack entry mixed into the same list. RideTableViewHandler calls SetData for each data index.
 * The pack branch shows the sale banner, localized texts and the pack thumbnail, then returns. The
 * ride branch clears pack visuals, shows selection, sale and recommendation state, loads the ride
 * sprite and dims locked rides. RefreshCellView re-reads selection and unlock state for ride rows
 * only, and clicks go back through owner.OnCellClicked with a short lockout.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class RideTableViewCell : EnhancedScrollerCellView {

    private PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet {
        get {
            return GameController.DataSheet;
        }
    }

    [SerializeField] private Image backgroundImageRide;
    [SerializeField] private Sprite notAvailableSprite;

    [SerializeField] private GameObject imageSelectedIndicator;

    [SerializeField] private GameObject onSaleBanner;
    [SerializeField] private Text textOnSale;

    [SerializeField] private GameObject[] objectsRecommended;
    [SerializeField] private Text textRecommended;

    [SerializeField] private PackIcons packIcons;

    [SerializeField] private GameObject imageAmountBanner;
    [SerializeField] private Text textAmountBannerValue;

    [SerializeField] private PackHighlightEffect highlightEffectsContainer;
    [SerializeField] private Text textPackFlavor;
    [SerializeField] private Text textPackTitle;

    /// <summary>
    /// Only SetData sets these two fields; RefreshCellView and OnCellClicked read them, so SetData
    /// must run first.
    /// </summary>
    private RideTableViewHandler owner;
    private DataRide cachedData;

    /// <summary>
    /// Initialization of data.
    /// </summary>
    public void SetData (RideTableViewHandler owner, DataRide ride, bool isSelected)
    {
        this.owner = owner;
        cachedData = ride;

        // The value -1 marks a plain ride; any other value is used as a pack id for GetById.
        if (ride.cellPackIndex != -1) {
            imageSelectedIndicator.SetActive (false);
            onSaleBanner.SetActive (true);
            DataIAPPack pack = DataSheet.IAPPacks.GetById (ride.cellPackIndex);

            textOnSale.text = pack.discountText;

            if (highlightEffectsContainer != null) {
                highlightEffectsContainer.enabled = pack.highlightCell;
            }

            if (textPackFlavor != null) {
                if (!string.IsNullOrEmpty (pack.flavorTextKey)) {
                    var str = TSLocalization.Instance.GetTranslation (pack.flavorTextKey);
                    if (str != null) {
                        // Turns literal backslash-n pairs from the translation into real line
                        // breaks; "Best\nValue", stored as a backslash and an n, shows on two
                        // lines.
                        textPackFlavor.text = str.Replace ("\\n", "\n");
                    } else {
                        textPackFlavor.text = string.Empty;
                    }
                } else {
                    textPackFlavor.text = string.Empty;
                }
            }

            if (textPackTitle != null) {
                // The title is filled in every time but shown only for highlighted packs.
                textPackTitle.gameObject.SetActive (pack.highlightCell);
                textPackTitle.text = TSLocalization.Instance.GetTranslation (pack.titleKey);
            }

            for (var i = 0; i < objectsRecommended.Length; i++) {
                objectsRecommended [i].SetActive (false);
            }

            var onSaleSprite = packIcons.GetSpriteThumbByPackId (ride.cellPackIndex);
            if (onSaleSprite != null)
                backgroundImageRide.sprite = onSaleSprite;
            else
                backgroundImageRide.sprite = notAvailableSprite;

            // Alpha goes back to 1 because a recycled view may still be dimmed from a locked ride.
            Color temp = backgroundImageRide.color;
            temp.a = 1;
            backgroundImageRide.color = temp;

            // Returns early, so none of the ride logic below runs for pack rows; imageAmountBanner
            // is left as it was.
            return;
        }

        // Clears pack visuals that a recycled view may have kept from a pack row.
        if (highlightEffectsContainer != null) {
            highlightEffectsContainer.enabled = false;
        }
        if (textPackFlavor != null) {
            textPackFlavor.text = string.Empty;
        }

        if (textPackTitle != null) {
            textPackTitle.gameObject.SetActive (false);
        }

        imageSelectedIndicator.SetActive (isSelected);

        if (cachedData == null)
            return;

        onSaleBanner.SetActive (ride.isOnSale);
        textOnSale.text = TSLocalization.Instance.GetTranslation ("menu_charselect_cell_onsale_text");

        // The ride counts as recommended when its identifier equals the recommended ride for the
        // player's selected level; all recommendation objects switch together.
        var isRecommended = ride.identifier == DataSheet.Levels.GetRecommendedRideById (PlayerData.selectedLevelIndex);
        for (var i = 0; i < objectsRecommended.Length; i++) {
            objectsRecommended [i].SetActive (isRecommended);
        }

        string fmt = TSLocalization.Instance.GetTranslation ("rideselect_recommended_for_level_txt");
        // The level index goes into the {0} slot of the localized format, e.g. level 3 becomes
        // "3".
        textRecommended.text = string.Format (fmt, PlayerData.selectedLevelIndex.ToString ());

        // Sprites load from Resources by identifier; a missing sprite falls back to
        // notAvailableSprite.
        string spritePath = "GUI/Rides/Large/" + (string)ride.identifier;
        Sprite rideSprite = Resources.Load <Sprite> (spritePath);

        if (rideSprite != null)
            backgroundImageRide.sprite = rideSprite;
        else
            backgroundImageRide.sprite = notAvailableSprite;

        // If it's available, full opacity, otherwise half opacity
        bool available = PlayerData.RideUnlocks.GetRideById ((string)ride.identifier) != null;
        Color tempRide = backgroundImageRide.color;
        // A ride counts as unlocked when RideUnlocks finds it; locked rides are shown at alpha
        // 0.5.
        tempRide.a = available ? 1.0f : 0.5f;
        backgroundImageRide.color = tempRide;

        if (imageAmountBanner != null) {
            imageAmountBanner.SetActive (false);
        }
    }

    /// <summary>
    /// Refreshes the code of the cell when the scroller recycles the cell.
    /// </summary>
    public override void RefreshCellView ()
    {
        base.RefreshCellView ();

        // Pack rows keep what SetData drew; only ride rows are refreshed.
        if (cachedData.cellPackIndex != -1)
            return;

        // Asks the owner because the selection may have changed since SetData, e.g. after
        // UpdateSelectedIcon.
        this.imageSelectedIndicator.SetActive (owner.IsSelected ((string)cachedData.identifier));

        // update available
        // If it's available, full opacity, otherwise half opacity
        bool available = PlayerData.RideUnlocks.GetRideById ((string)cachedData.identifier) != null;
        Color tempRide = backgroundImageRide.color;
        tempRide.a = available ? 1.0f : 0.5f;
        backgroundImageRide.color = tempRide;
    }

    /// <summary>
    /// Static, so one click on any cell blocks clicks on every cell for the interval; the interval
    /// itself is per instance.
    /// </summary>
    private static float lastClickTimeStamp;
    private float minClickInterval = 0.2f;

    public void OnCellClicked ()
    {
        // Uses unscaled time, so the lockout works even at time scale 0. Example: last click at
        // 10.00 and a new one at 10.15 gives 0.15 < 0.2, so it is ignored; a click at 10.25 goes
        // through.
        if (Time.unscaledTime - lastClickTimeStamp < minClickInterval) {
            return;
        }

        lastClickTimeStamp = Time.unscaledTime;

        owner.OnCellClicked (cachedData);
    }
}
