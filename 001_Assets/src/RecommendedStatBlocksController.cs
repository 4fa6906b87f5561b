/*
 * Fills the selection screen's stat blocks from the levels the caller passes and decides which
 * upgrade buttons appear. UpdateValues stores the selection type and writes the level text, pips
 * and recommended values, then calls UpdateAdAvailability. UpdateAdAvailability can also be called
 * alone to refresh only the buttons, but it reads the stored selection type, so it relies on an
 * earlier UpdateValues for the current view. Recommended values come from the data sheet's
 * campaign levels, looked up by the player's selected level index. Upgrade steps come from the
 * data sheet's stat upgrade table.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The three stat blocks of the selection screen's left panel: each shows the stat level of the
/// character or ride on view, the selected campaign level's recommended value, an upgrade button
/// while it is owned and below the maximum, and a video-upgrade button when the next level is a
/// video step and a video is available. The buttons call SelectionViewController.ShowBoostView
/// and PurchaseStatWithAd with the stat number.
/// </summary>
public sealed class RecommendedStatBlocksController : MonoBehaviour
{
    /// <summary>
    /// At this level or above no next step is looked up, so both upgrade buttons stay hidden; e.g.
    /// level 10 never asks for step 11.
    /// </summary>
    private const int MaximumUpgradeLevel = 10;

    /// <summary>
    /// Indexed by stat number minus one; only the first three entries are used, and with fewer than
    /// three the later stats have no block.
    /// </summary>
    [SerializeField] private StatBlock[] statBlocks = new StatBlock[0];

    /// <summary>
    /// Kept from the last UpdateValues call so that the button and recommended lookups know whether
    /// the character or the ride table applies; None counts as ride because only Character is
    /// tested.
    /// </summary>
    private SelectionViewController.SelectionType selectionType = SelectionViewController.SelectionType.None;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    /// <summary>
    /// One block's scene references; any single field may be left empty in the inspector and is
    /// then skipped.
    /// </summary>
    [Serializable]
    private class StatBlock
    {
        public Text textLevel;
        public GameObject[] levelPips = new GameObject[0];
        public GameObject objectRecommended;
        public Text textRecommended;
        public GameObject buttonUpgrade;
        public GameObject buttonUpgradeVideo;
    }

    public void UpdateValues(SelectionViewController.SelectionType selectionType, bool showRecommended, int statOneLevel, int statTwoLevel, int statThreeLevel, bool isOwned, bool isVideoAvailable)
    {
        this.selectionType = selectionType;
        int[] levels = new int[] { statOneLevel, statTwoLevel, statThreeLevel };
        for (int i = 0; i < statBlocks.Length && i < 3; i++)
        {
            StatBlock block = statBlocks[i];
            if (block.textLevel != null)
            {
                block.textLevel.text = levels[i].ToString();
            }
            for (int p = 0; p < block.levelPips.Length; p++)
            {
                // Pip p is lit when p is below the level, so level 3 lights pips 0, 1 and 2; a
                // level above the pip count lights them all.
                block.levelPips[p].SetActive(p < levels[i]);
            }
            // With showRecommended false the value is 0, which hides the marker and writes "0"
            // into the text.
            int recommended = showRecommended ? GetRecommended(i + 1) : 0;
            if (block.objectRecommended != null)
            {
                // A recommended value of 0 from the sheet also hides the marker.
                block.objectRecommended.SetActive(showRecommended && recommended > 0);
            }
            if (block.textRecommended != null)
            {
                block.textRecommended.text = recommended.ToString();
            }
        }
        UpdateAdAvailability(statOneLevel, statTwoLevel, statThreeLevel, isOwned, isVideoAvailable);
    }

    public void UpdateAdAvailability(int statOneLevel, int statTwoLevel, int statThreeLevel, bool isOwned, bool isVideoAvailable)
    {
        int[] levels = new int[] { statOneLevel, statTwoLevel, statThreeLevel };
        for (int i = 0; i < statBlocks.Length && i < 3; i++)
        {
            StatBlock block = statBlocks[i];
            // The next step is the table row for the level plus one; at the maximum level or
            // without a data sheet it is null, and then neither button shows.
            DataStatUpgrade next = levels[i] < MaximumUpgradeLevel && DataSheet != null ? DataSheet.StatUpgrades.GetStatUpgradeForLevel(levels[i] + 1) : null;
            bool canUpgrade = isOwned && next != null;
            // The effect is chosen by character or ride and by stat number 1 to 3; a step without
            // an effect counts as a normal paid step.
            DataStatUpgrade.StatEffect effect = next != null ? next.GetStatEffect(selectionType == SelectionViewController.SelectionType.Character, i + 1) : null;
            bool isVideoStep = effect != null && effect.isAdVideo;
            if (block.buttonUpgrade != null)
            {
                // At most one button is active; the video button also needs isVideoAvailable, so a
                // video step without a video shows no button.
                block.buttonUpgrade.SetActive(canUpgrade && !isVideoStep);
            }
            if (block.buttonUpgradeVideo != null)
            {
                block.buttonUpgradeVideo.SetActive(canUpgrade && isVideoStep && isVideoAvailable);
            }
        }
    }

    private int GetRecommended(int statNumber)
    {
        int level = PlayerData.selectedLevelIndex;
        bool isCharacter = selectionType == SelectionViewController.SelectionType.Character;
        // Character stats map 1, 2 and 3 to balance, boost and special, and ride stats map them to
        // acceleration, speed and strength; any other number gives 0.
        switch (statNumber)
        {
            case 1: return isCharacter ? DataSheet.Levels.GetRecommendedBalanceById(level) : DataSheet.Levels.GetRecommendedAccelerationById(level);
            case 2: return isCharacter ? DataSheet.Levels.GetRecommendedBoostById(level) : DataSheet.Levels.GetRecommendedSpeedById(level);
            case 3: return isCharacter ? DataSheet.Levels.GetRecommendedSpecialById(level) : DataSheet.Levels.GetRecommendedStrengthById(level);
        }
        return 0;
    }
}
