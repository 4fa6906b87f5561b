/*
 * SetData fills a cell each time the scroller hands it out, and RefreshCellView later updates only
 * the selected indicator and alpha of a plain entry without rebuilding it. Pack entries take their
 * banner, flavor text, title and thumbnail from the data sheet's pack record and are drawn at full
 * alpha. Plain entries load their image from Resources and reset the pack-only elements. Ownership
 * is read from the player's unlock lists on each call, so it follows unlocks made while the screen
 * is open.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cell of the selection screen's scroller: a character, a ride, or (cellPackIndex other than
/// -1) a pack. Selectables the player does not own are drawn at half alpha. Clicks go back to the
/// owning handler, throttled by a timestamp that all cells share.
/// </summary>
public class SelectableTableViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private Sprite notAvailableSprite;
    [SerializeField] private GameObject imageSelectedIndicator;
    [SerializeField] private GameObject onSaleBanner;
    [SerializeField] private Text textOnSale;
    [SerializeField] private PackIcons packIcons;
    [SerializeField] private PackHighlightEffect highlightEffectsContainer;
    [SerializeField] private Text textPackFlavor;
    [SerializeField] private Text textPackTitle;

    private SelectableTableViewHandler owner;
    private DataSelectable cachedData;
    /// <summary>
    /// Static, so a click on any cell blocks clicks on every cell for minClickInterval seconds.
    /// </summary>
    private static float lastClickTimeStamp;
    private float minClickInterval = 0.2f;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    /// <summary>
    /// The selectable passed to the last SetData call; null before the first call.
    /// </summary>
    public DataSelectable Data { get { return cachedData; } }

    public void SetData(SelectableTableViewHandler owner, DataSelectable selectable, bool isSelected)
    {
        this.owner = owner;
        cachedData = selectable;

        // -1 marks a plain character or ride entry; any other value is a pack id looked up in the
        // data sheet.
        if (selectable.cellPackIndex != -1)
        {
            // pack is null for an id the data sheet lacks; every use below checks for that and
            // falls back to hidden or empty elements.
            DataIAPPack pack = DataSheet.IAPPacks.GetById(selectable.cellPackIndex);
            // Pack entries never show the selected indicator, whatever isSelected says.
            SetActive(imageSelectedIndicator, false);
            SetActive(onSaleBanner, pack != null && !string.IsNullOrEmpty(pack.discountText));
            if (textOnSale != null)
            {
                textOnSale.text = pack != null ? TSLocalization.Instance.GetTranslation(pack.discountText) : string.Empty;
            }
            if (highlightEffectsContainer != null)
            {
                highlightEffectsContainer.enabled = pack != null && pack.highlightCell;
            }
            if (textPackFlavor != null)
            {
                string flavor = pack != null && !string.IsNullOrEmpty(pack.flavorTextKey) ? TSLocalization.Instance.GetTranslation(pack.flavorTextKey) : null;
                // Turns each two-character sequence backslash-n in the translation into a real
                // line break.
                textPackFlavor.text = flavor != null ? flavor.Replace("\\n", "\n") : string.Empty;
            }
            if (textPackTitle != null)
            {
                textPackTitle.gameObject.SetActive(pack != null && pack.highlightCell);
                textPackTitle.text = pack != null ? TSLocalization.Instance.GetTranslation(pack.titleKey) : string.Empty;
            }
            Sprite packSprite = packIcons != null ? packIcons.GetSpriteThumbByPackId(selectable.cellPackIndex) : null;
            // Pack thumbnails are always drawn at full alpha; a missing thumbnail becomes
            // notAvailableSprite inside SetSprite.
            SetSprite(packSprite, true);
            return;
        }

        // Resets the pack-only elements so none of them stay visible from an earlier SetData on
        // this cell.
        if (highlightEffectsContainer != null)
        {
            highlightEffectsContainer.enabled = false;
        }
        if (textPackFlavor != null)
        {
            textPackFlavor.text = string.Empty;
        }
        if (textPackTitle != null)
        {
            textPackTitle.gameObject.SetActive(false);
        }
        SetActive(imageSelectedIndicator, isSelected);
        SetActive(onSaleBanner, selectable.isOnSale);
        if (textOnSale != null)
        {
            // Plain entries use one fixed localization key for the on-sale text, unlike the
            // per-pack discount text.
            textOnSale.text = TSLocalization.Instance.GetTranslation("menu_charselect_cell_onsale_text");
        }
        // Resources.Load returns null when nothing exists at the path, and SetSprite then shows
        // notAvailableSprite; unowned entries get half alpha.
        SetSprite(Resources.Load<Sprite>(selectable.GetLargeImagePath()), IsUnlocked());
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        // Pack cells, and cells that have no data or owner yet, keep what SetData set.
        if (cachedData == null || owner == null || cachedData.cellPackIndex != -1)
        {
            return;
        }
        // Asks the owner instead of reusing SetData's isSelected, so the indicator follows the
        // handler's current selection.
        SetActive(imageSelectedIndicator, owner.IsSelected(cachedData.identifier));
        SetAlpha(IsUnlocked());
    }

    public void OnCellClicked()
    {
        // Unscaled time, so the throttle still works while the game is paused; e.g. clicks at 1.00
        // s and 1.15 s: the second is dropped because 0.15 is below 0.2.
        if (Time.unscaledTime - lastClickTimeStamp < minClickInterval)
        {
            return;
        }
        lastClickTimeStamp = Time.unscaledTime;
        owner.OnCellClicked(cachedData);
    }

    /// <summary>
    /// Only DataCharacter and DataRide entries can be locked; any other selectable counts as
    /// unlocked.
    /// </summary>
    private bool IsUnlocked()
    {
        if (cachedData is DataCharacter)
        {
            return PlayerData.CharacterUnlocks.GetCharacterById(cachedData.identifier) != null;
        }
        if (cachedData is DataRide)
        {
            return PlayerData.RideUnlocks.GetRideById(cachedData.identifier) != null;
        }
        return true;
    }

    private void SetSprite(Sprite sprite, bool unlocked)
    {
        if (backgroundImage == null)
        {
            return;
        }
        backgroundImage.sprite = sprite != null ? sprite : notAvailableSprite;
        SetAlpha(unlocked);
    }

    private void SetAlpha(bool unlocked)
    {
        if (backgroundImage == null)
        {
            return;
        }
        Color color = backgroundImage.color;
        // 1 for owned and 0.5 for unowned entries; the colour's other channels are kept.
        color.a = unlocked ? 1f : 0.5f;
        backgroundImage.color = color;
    }

    /// <summary>
    /// Lets any optional serialized object be left unassigned.
    /// </summary>
    private static void SetActive(GameObject target, bool active)
    {
        if (target != null)
        {
            target.SetActive(active);
        }
    }
}
