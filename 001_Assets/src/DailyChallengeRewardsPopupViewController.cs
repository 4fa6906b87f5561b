/*
 * Shows the daily challenge prize popup for the player's current league. Before the view appears,
 * it fills the three header prizes with the rewards for ranks 1, 2 and 3 of that league and picks
 * the header sprite. After it appears, it reloads the reward table. Each inspector reference is
 * optional, and null ones are skipped.
 */
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardsPopupViewController : TSViewController
{
    [SerializeField] DailyChallengeRewardTableViewHandler dailychallengerewardTableviewHandler;

    [Header("Header Prizes")]
    [SerializeField] DailyPrizeObject firstprize;
    [SerializeField] DailyPrizeObject secondprize;
    [SerializeField] DailyPrizeObject thirdprize;

    [Header("Images & Sprites")]
    [SerializeField] private Image headerImageObject;
    [SerializeField] private Sprite bronzeHeaderSprite;
    [SerializeField] private Sprite silverHeaderSprite;
    [SerializeField] private Sprite goldHeaderSprite;



    #region ParsedDataSheet: Shortcut

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    #endregion

    #region TSViewController

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
        // The header is filled before the view becomes visible, while the table reload waits for
        // ViewDidAppear.
        UpdateHeader();
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        UpdateTable();
    }

    #endregion


    #region Update

    private void UpdateHeader()
    {
        // The league is read from the DailyChallengeController singleton on every update, so the
        // header follows the player's current league.
        DailyChallengeLeague league = DailyChallengeController.Instance.League;

        if (firstprize != null)
        {
            // Rewards are looked up by rank and league; the header shows ranks 1, 2 and 3.
            DataDailyChallengeReward firstprizedata = DataSheet.DailyChallengeRewards.GetByRankAndLeague(1, league);
            firstprize.SetHeaderPrize(firstprizedata);
        }

        if (secondprize != null)
        {
            DataDailyChallengeReward secondprizedata = DataSheet.DailyChallengeRewards.GetByRankAndLeague(2, league);
            secondprize.SetHeaderPrize(secondprizedata);
        }

        if (thirdprize != null)
        {
            DataDailyChallengeReward thirdprizedata = DataSheet.DailyChallengeRewards.GetByRankAndLeague(3, league);
            thirdprize.SetHeaderPrize(thirdprizedata);
        }

        if (headerImageObject != null)
        {
            // Bronze and Silver get their own sprites; any other league value falls through to the
            // gold sprite.
            if (league == DailyChallengeLeague.Bronze)
            {
                headerImageObject.sprite = bronzeHeaderSprite;
            }
            else if (league == DailyChallengeLeague.Silver)
            {
                headerImageObject.sprite = silverHeaderSprite;
            }
            else
            {
                headerImageObject.sprite = goldHeaderSprite;
            }
        }


    }

    /// <summary>
    /// Reloads the table only when a handler is assigned.
    /// </summary>
    private void UpdateTable()
    {
        if (dailychallengerewardTableviewHandler != null)
        {
            dailychallengerewardTableviewHandler.ReloadData();
        }
    }
    #endregion



}
