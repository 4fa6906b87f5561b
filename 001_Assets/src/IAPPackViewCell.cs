/*
 * Scroller cell for a single offer pack. SetData fills in the discount text, thumbnail, highlight
 * effect, flavor text and title from the pack and its localization keys, and clicks pass the pack
 * back to the owning IAPPackViewHandler.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class IAPPackViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Image backgroundImageRide;
    [SerializeField] private Sprite notAvailableSprite;
    [SerializeField] private Text textOnSale;
    [SerializeField] private PackIcons packIcons;
    [SerializeField] private GameObject imageAmountBanner;
    [SerializeField] private Text textAmountBannerValue;
    [SerializeField] private PackHighlightEffect highlightEffectsContainer;
    [SerializeField] private Text textPackFlavor;
    [SerializeField] private Text textPackTitle;

    private IAPPackViewHandler owner;
    private DataIAPPack cachedData;
    /// <summary>
    /// Static, so a click on any of these cells blocks clicks on every other one for
    /// minClickInterval.
    /// </summary>
    private static float lastClickTimeStamp;
    private float minClickInterval = 0.2f;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public void SetData(IAPPackViewHandler owner, DataIAPPack pack)
    {
        this.owner = owner;
        this.cachedData = pack;

        // A null pack only stores the owner and leaves the previous contents on screen.
        if (cachedData == null) { return; }

        textOnSale.text = pack.discountText;

        // A missing thumbnail falls back to notAvailableSprite.
        Sprite packSprite = packIcons.GetSpriteThumbByPackId(pack.id);
        if (packSprite != null)
            backgroundImageRide.sprite = packSprite;
        else
            backgroundImageRide.sprite = notAvailableSprite;

        if (highlightEffectsContainer != null)
            highlightEffectsContainer.enabled = pack.highlightCell;

        if (textPackFlavor != null)
        {
            if (!string.IsNullOrEmpty(pack.flavorTextKey))
            {
                string translatedText = TSLocalization.Instance.GetTranslation(pack.flavorTextKey);
                // A null translation blanks the flavor text, and literal backslash-n sequences in
                // the translation become real line breaks.
                if (translatedText != null)
                    textPackFlavor.text = translatedText.Replace(@"\n", "\n");
                else
                    textPackFlavor.text = string.Empty;
            }
            else
                textPackFlavor.text = string.Empty;
        }

        if (textPackTitle != null)
        {
            // The title shows only on highlighted packs, but its text is set either way.
            textPackTitle.gameObject.SetActive(pack.highlightCell);
            textPackTitle.text = TSLocalization.Instance.GetTranslation(pack.titleKey);
        }
    }

    public void OnCellClicked()
    {
        // Unscaled time keeps the 0.2 second throttle working while the time scale is 0.
        if (Time.unscaledTime - lastClickTimeStamp < minClickInterval)
            return;

        lastClickTimeStamp = Time.unscaledTime;
        owner.OnCellClicked(cachedData);
    }
}
