/*
 * Keeps the selection screen's start panel in step with the chosen character or ride.
 * UpdateDisplay skips repeat calls for the same identifier and level type, then looks the item up
 * in the data sheet by selection type and loads its small sprite and translated name. Exactly one
 * of the two indicator objects is switched on, and only when a recommendation applies. The last
 * identifier and level type are kept between calls to decide whether the next call can be skipped.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows, on the selection screen's start panel, the selected character or ride with its image and
/// name and whether it meets the recommended stats of the selected campaign level. Other level
/// types have no recommendation, and a character display shows none when only the ride counts.
/// </summary>
public sealed class SelectionRecommendedDisplay : MonoBehaviour
{
    [SerializeField] private Image imageSelected;
    [SerializeField] private Text textSelectedName;
    [SerializeField] private GameObject objectMeetsRecommended;
    [SerializeField] private GameObject objectBelowRecommended;

    private string lastIdentifier;
    private LevelSelectionType lastLevelType = LevelSelectionType.None;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public void UpdateDisplay(SelectionViewController.SelectionType type, LevelSelectionType levelType, string identifier, bool forced, bool onlyUseRideAsRecommendedStat)
    {
        // The selected level index and onlyUseRideAsRecommendedStat are not part of this check, so
        // a caller that changes only those must pass forced as true or the display stays stale.
        if (!forced && identifier == lastIdentifier && levelType == lastLevelType)
        {
            return;
        }
        lastIdentifier = identifier;
        lastLevelType = levelType;

        DataSelectable data = null;
        // For a selection type that is neither Character nor Ride, data stays null and
        // meetsRecommended stays true: the image is left as it was and the name is cleared.
        bool meetsRecommended = true;
        int level = PlayerData.selectedLevelIndex;
        if (type == SelectionViewController.SelectionType.Character)
        {
            data = DataSheet.Characters.GetCharacterById(identifier);
            meetsRecommended = DataSheet.Characters.CheckRecommendedStats(identifier, level);
        }
        else if (type == SelectionViewController.SelectionType.Ride)
        {
            data = DataSheet.Rides.GetRideById(identifier);
            meetsRecommended = DataSheet.Rides.CheckRecommendedStats(identifier, level);
        }

        if (imageSelected != null && data != null)
        {
            imageSelected.sprite = Resources.Load<Sprite>(data.GetSmallImagePath());
        }
        if (textSelectedName != null)
        {
            textSelectedName.text = data != null ? TSLocalization.Instance.GetTranslation(data.GetTranslationKey()) : string.Empty;
        }

        // Example: a Normal level with a Character selection and onlyUseRideAsRecommendedStat true
        // gives false here, so both indicators are hidden even when the character misses the
        // stats.
        bool hasRecommendation = levelType == LevelSelectionType.Normal
            && !(type == SelectionViewController.SelectionType.Character && onlyUseRideAsRecommendedStat);
        if (objectMeetsRecommended != null)
        {
            objectMeetsRecommended.SetActive(hasRecommendation && meetsRecommended);
        }
        if (objectBelowRecommended != null)
        {
            objectBelowRecommended.SetActive(hasRecommendation && !meetsRecommended);
        }
    }
}
