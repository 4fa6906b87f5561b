/*
 * Scroller cell that draws either a playable character or, when the entry's cellPackIndex is not
 * -1, an offer pack placed in the same list. SetData fills every element for whichever kind it
 * gets and clears the pack-only elements on character entries, because the scroller reuses cells.
 * RefreshCellView re-reads, for a character entry, the selection from the owning handler and the
 * unlock state from player data without reloading sprites. Clicks go back to the owner, throttled by a timestamp that all
 * cells share.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class CharacterTableViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Image backgroundImageCharacter;
    [SerializeField] private Sprite notAvailableSprite;
    [SerializeField] private GameObject imageSelectedIndicator;
    [SerializeField] private GameObject onSaleBanner;
    [SerializeField] private Text textOnSale;
    [SerializeField] private PackIcons packIcons;
    [SerializeField] private GameObject imageAmountBanner;
    [SerializeField] private Text textAmountBannerValue;
    [SerializeField] private PackHighlightEffect highlightEffectsContainer;
    [SerializeField] private Text textPackFlavor;
    [SerializeField] private Text textPackTitle;

    private CharacterTableViewHandler owner;
    private DataCharacter cachedData;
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

    public void SetData(CharacterTableViewHandler owner, DataCharacter character, bool isSelected)
    {
        this.owner = owner;
        this.cachedData = character;

        // Pack entry: the selection marker is always hidden and the sale banner always shown, with
        // the pack's own discount text.
        if (character.cellPackIndex != -1)
        {
            imageSelectedIndicator.SetActive(false);
            onSaleBanner.SetActive(true);

            DataIAPPack currentPack = DataSheet.IAPPacks.GetById(character.cellPackIndex);
            textOnSale.text = currentPack.discountText;

            if (highlightEffectsContainer != null)
                highlightEffectsContainer.enabled = currentPack.highlightCell;

            if (textPackFlavor != null)
            {
                if (!string.IsNullOrEmpty(currentPack.flavorTextKey))
                {
                    string translatedText = TSLocalization.Instance.GetTranslation(currentPack.flavorTextKey);
                    // A null translation blanks the flavor text, and literal backslash-n sequences
                    // in the translated string become real line breaks.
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
                textPackTitle.gameObject.SetActive(currentPack.highlightCell);
                // The title text is set even when the title object is hidden on a pack without
                // highlight.
                textPackTitle.text = TSLocalization.Instance.GetTranslation(currentPack.titleKey);
            }

            Sprite characterSpriteThumb = packIcons.GetSpriteThumbByPackId(character.cellPackIndex);
            if (characterSpriteThumb != null)
                backgroundImageCharacter.sprite = characterSpriteThumb;
            else
                backgroundImageCharacter.sprite = notAvailableSprite;

            // Pack thumbnails are always drawn fully opaque, which undoes any dimming left from a
            // locked character this cell showed before.
            Color color = backgroundImageCharacter.color;
            color.a = 1f;
            backgroundImageCharacter.color = color;
        }
        else
        {
            if (highlightEffectsContainer != null)
                highlightEffectsContainer.enabled = false;

            if (textPackFlavor != null)
                textPackFlavor.text = string.Empty;

            if (textPackTitle != null)
                textPackTitle.gameObject.SetActive(false);

            imageSelectedIndicator.SetActive(isSelected);

            if (cachedData == null)
                return;

            onSaleBanner.SetActive((bool)character.isOnSale);
            textOnSale.text = TSLocalization.Instance.GetTranslation("menu_charselect_cell_onsale_text");

            // The large sprite is loaded from Resources by the character's identifier, and a
            // missing sprite falls back to notAvailableSprite.
            string assetPath = "GUI/Characters/Large/" + (string)character.identifier;
            Sprite characterSprite = Resources.Load<Sprite>(assetPath);

            if (characterSprite != null)
                backgroundImageCharacter.sprite = characterSprite;
            else
                backgroundImageCharacter.sprite = notAvailableSprite;

            // A character counts as unlocked when the player's unlock list returns it, and locked
            // characters are drawn at half alpha.
            bool isUnlocked = PlayerData.CharacterUnlocks.GetCharacterById(character.identifier) != null;

            Color c = backgroundImageCharacter.color;
            c.a = isUnlocked ? 1f : 0.5f;
            backgroundImageCharacter.color = c;

            // The amount banner is only ever turned off here.
            if (imageAmountBanner != null)
                imageAmountBanner.SetActive(false);
        }
    }

    public override void RefreshCellView()
    {
        base.RefreshCellView();
        if (cachedData.cellPackIndex != -1)
            return;
        // Selection is asked of the handler, so a change made through UpdateSelectedIcon shows
        // without calling SetData again.
        imageSelectedIndicator.SetActive(owner.IsSelected(cachedData.identifier));

        bool isUnlocked = PlayerData.CharacterUnlocks.GetCharacterById(cachedData.identifier) != null;
        Color color = backgroundImageCharacter.color;
        color.a = isUnlocked ? 1f : 0.5f;
        backgroundImageCharacter.color = color;
    }

    public void OnCellClicked()
    {
        // Unscaled time keeps the 0.2 second throttle working when the time scale is 0. A tap at
        // 10.1 s after one at 10.0 s is ignored, even if it lands on a different cell.
        if (Time.unscaledTime - lastClickTimeStamp < minClickInterval)
            return;

        lastClickTimeStamp = Time.unscaledTime;
        owner.OnCellClicked(cachedData);
    }
}
