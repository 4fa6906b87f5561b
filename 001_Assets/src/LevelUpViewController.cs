/*
 * Sets up the level-up screen after the base rewards view. The title shows the new player level.
 * When the daily challenge league unlocked at this level differs from the one at the previous
 * level, it switches the daily challenge controller to the new league, fills the league text and
 * level number, and picks a matching background. With no league change the daily challenge block
 * is hidden and none of those values are set.
 */
using System.Collections.Generic;
using FENRIREX;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public sealed class LevelUpViewController : MultipleRewardsViewController
{
    #region View Elements
    [SerializeField]
    private Text textLevelUp;

    [Header("Daily challenge elements.")]
    [SerializeField]
    private GameObject dailyChallengeContainer;
    [SerializeField]
    private Image levelBackgroundImage;
    [SerializeField]
    private Text leagueUnlockedText;
    [SerializeField]
    private Text leagueLevelNumberText;
    [SerializeField]
    private List<DailyChallengeSpritePair> levelBackgroundSprites = new List<DailyChallengeSpritePair>();
    #endregion

    #region ViewController Callbacks
    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // Set text value
        ObscuredInt level = PlayerData.Experience.PlayerLevel;
        ObscuredInt previousLevel = PlayerData.Experience.PreviousLevel;

        string formatString = Singleton<TSLocalization>.Instance.GetTranslation("common_levelup_title_txt");
        textLevelUp.text = string.Format(formatString, level);

        DailyChallengeLeague leagueUnlockedForCurrentLevel = DataSheet.DailyChallengeLeagues.GetLeagueUnlockedForLevel(level);
        DailyChallengeLeague leagueUnlockedForPreviousLevel = DataSheet.DailyChallengeLeagues.GetLeagueUnlockedForLevel(previousLevel);

        // A league counts as new only when the lookup for the current level returns something
        // different from the lookup for the previous level.
        bool newLeagueUnlocked = (leagueUnlockedForCurrentLevel != leagueUnlockedForPreviousLevel);
        dailyChallengeContainer.SetActive(newLeagueUnlocked);
        if (newLeagueUnlocked == true)
        {
            Singleton<DailyChallengeController>.Instance.SetLeague(leagueUnlockedForCurrentLevel);

            string leagueLocalizationString = DataSheet.DailyChallengeLeagues.GetLocalizationStringForLeague(leagueUnlockedForCurrentLevel);
            // The league's localization key is itself translated before being inserted into the
            // league_unlocked format.
            leagueUnlockedText.text = string.Format(Singleton<TSLocalization>.Instance.GetTranslation("league_unlocked"), Singleton<TSLocalization>.Instance.GetTranslation(leagueLocalizationString));
            leagueLevelNumberText.text = level.ToString();

            // The loop keeps the last pair whose league matches and whose sprite is set, skipping
            // null pairs, other leagues and missing sprites. For league B with pairs [B:s1,
            // B:none] the image gets s1, and with no match it is cleared to null.
            Sprite spriteToUse = null;
            for (int i = 0; i  < levelBackgroundSprites.Count; i++)
            {
                DailyChallengeSpritePair pair = levelBackgroundSprites[i];
                if (pair == null)
                {
                    continue;
                }

                bool correctPair = pair.League == leagueUnlockedForCurrentLevel;
                if(correctPair == false)
                {
                    continue;
                }

                if (pair.sprite != null)
                {
                    spriteToUse = pair.sprite;
                }
            }
            levelBackgroundImage.sprite = spriteToUse;
        }
    }

    #endregion
}
