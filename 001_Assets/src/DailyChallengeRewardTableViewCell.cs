/*
 * Fills one row of the daily challenge reward list from a DailyChallengeRewardCellData handed over
 * by the scroller's delegate. SetData tints the row by index parity and formats the rank range. It
 * then turns each of the diamond, gold, XP and other prize slots on or off by whether its value is
 * set. For the other prize it looks the identifier up as a character or a ride in the shared data
 * sheet and loads that entry's small sprite from Resources. The background, the rank text and each
 * prize slot are null-checked as a group, so a prefab may leave any of them unassigned.
 */
using System;
using EnhancedUI.EnhancedScroller;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardTableViewCell : EnhancedScrollerCellView
{
    private PlayerData PlayerData => GameController.PlayerData;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    /// <summary>
    /// Groups the objects of one prize slot. The amount slots use ParentObject and ValueText, while
    /// the other slot uses ParentObject and MainImage.
    /// </summary>
    [System.Serializable]
    public class PrizeContainer
    {
        public GameObject ParentObject;
        public Image MainImage;
        public Text ValueText;
    }

    [Header("Background Images & Colors.")]
    [SerializeField] Image backgroundImage;
    [SerializeField] Color evenBackgroundColor;
    [SerializeField] Color oddBackgroundColor;

    [Header("Rank")]
    [SerializeField] Text rankText;

    [Header("Prizes")]
    [SerializeField] PrizeContainer diamondPrize;
    [SerializeField] PrizeContainer goldPrize;
    [SerializeField] PrizeContainer xpPrize;
    [SerializeField] PrizeContainer otherPrize;

    internal void SetData(int index, DailyChallengeRewardCellData dailyChallengeRewardCellData)
    {
        // Both -1, the unset default of the cell data, and 0 hide a slot, so a reward of 0 gold
        // shows no gold slot. Even indices, starting at 0, take evenBackgroundColor.
        bool isEvenNumberedCell = index % 2 == 0;
        bool showDiamonds = dailyChallengeRewardCellData.DiamondAmount != -1 && dailyChallengeRewardCellData.DiamondAmount != 0;
        bool showGold = dailyChallengeRewardCellData.GoldAmount != -1 && dailyChallengeRewardCellData.GoldAmount != 0;
        bool showXP = dailyChallengeRewardCellData.XPAmount != -1 && dailyChallengeRewardCellData.XPAmount != 0;
        bool showOther = !string.IsNullOrEmpty(dailyChallengeRewardCellData.Other);

        if (backgroundImage != null)
        {
            if (isEvenNumberedCell)
            {
                backgroundImage.color = evenBackgroundColor;
            }
            else
            {
                backgroundImage.color = oddBackgroundColor;
            }
        }

        if (rankText != null)
        {
            int minimumRank = dailyChallengeRewardCellData.MinimumRank;
            int maximumRank = dailyChallengeRewardCellData.MaximumRank;
            // Three rank formats. A MaximumRank of -1 means open-ended, so a minimum of 50 gives
            // "50 +". Equal bounds such as 1 and 1 give "1". Otherwise 4 and 10 give "4 - 10".
            if (maximumRank == -1)
            {
                rankText.text = string.Format(
                    "{0} +",
                    minimumRank);
            }
            else if (minimumRank == maximumRank)
            {
                rankText.text = string.Format(
                    "{0}",
                    minimumRank);
            }
            else
            {
                rankText.text = string.Format(
                    "{0} - {1}",
                    minimumRank,
                    maximumRank);
            }
        }

        // Diamonds.
        if (diamondPrize != null)
        {
            diamondPrize.ParentObject.SetActive(showDiamonds);
            if (showDiamonds)
            {
                // The value text is written only when the slot is shown, so a hidden slot keeps
                // whatever text it had before.
                diamondPrize.ValueText.text = dailyChallengeRewardCellData.DiamondAmount.ToString();
            }
        }

        // Gold.
        if (goldPrize != null)
        {
            goldPrize.ParentObject.SetActive(showGold);
            if (showGold)
            {
                goldPrize.ValueText.text = dailyChallengeRewardCellData.GoldAmount.ToString();
            }
        }

        // XP.
        if (xpPrize != null)
        {
            xpPrize.ParentObject.SetActive(showXP);
            if (showXP)
            {
                xpPrize.ValueText.text = dailyChallengeRewardCellData.XPAmount.ToString();
            }
        }

        // Other.
        if (otherPrize != null)
        {
            otherPrize.ParentObject.SetActive(showOther);
            if (showOther)
            {
                string identifier = dailyChallengeRewardCellData.Other;

                // An identifier that is neither a character nor a ride, or whose entry has no
                // small image path, leaves the sprite null. Assigning that null clears the image
                // instead of keeping a recycled row's earlier picture.
                Sprite sprite = null;
                if (IdentifierUtil.IsCharacterId(identifier))
                {
                    DataCharacter dataCharacter = DataSheet.Characters.GetCharacterById(identifier);

                    string path = dataCharacter.GetSmallImagePath();
                    sprite = string.IsNullOrEmpty(path) ? null : Resources.Load<Sprite>(path);
                }
                else if (IdentifierUtil.IsRideId(identifier))
                {
                    DataRide dataRide = DataSheet.Rides.GetRideById(identifier);

                    string path = dataRide.GetSmallImagePath();
                    sprite = string.IsNullOrEmpty(path) ? null : Resources.Load<Sprite>(path);
                }

                otherPrize.MainImage.sprite = sprite;
            }
        }
    }
}
