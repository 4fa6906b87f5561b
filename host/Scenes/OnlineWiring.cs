// What the daily-challenge, leaderboard and Facebook screens need wired.
using UnityEngine;
using static SceneKit;

public static class OnlineWiring
{
    public static void Register()
    {
        MenuScenes.MainMenuBuilt += (navigation, mainMenu) =>
        {
            // The daily challenge screen and its prizes popup are screens of the navigation, not
            // parts of the main menu that hides when they are pushed.
            var dailyChallenge = mainMenu.Get<DailyChallengeViewController>("dailyChallengeViewController");
            dailyChallenge.transform.SetParent(navigation.transform, false);
            var prizesPopup = dailyChallenge.Get<DailyChallengeRewardsPopupViewController>("dailychallengeRewardViewController");
            prizesPopup.transform.SetParent(navigation.transform, false);
            // The first three prizes over the screen and the popup, and the prizes of the popup's rows.
            foreach (Component owner in new Component[] { dailyChallenge, prizesPopup })
            {
                foreach (string prize in new[] { "firstprize", "secondprize", "thirdprize" })
                {
                    StoreWiring.FillNested(owner, prize);
                }
            }
            var prizeRow = prizesPopup.Get<DailyChallengeRewardTableViewHandler>("dailychallengerewardTableviewHandler").Get<DailyChallengeRewardTableViewCell>("cellPrefab");
            foreach (string prize in new[] { "diamondPrize", "goldPrize", "xpPrize", "otherPrize" })
            {
                StoreWiring.FillNested(prizeRow, prize);
            }
            prizeRow.gameObject.SetActive(false);
            // The locked league's notice holds its texts, hidden with it.
            var notice = dailyChallenge.Get<GameObject>("notificationContainerObject").transform;
            foreach (string text in new[] { "leagueIsLowerText", "requiredLevelForLeagueText", "playerLevelText" })
            {
                dailyChallenge.Get<UnityEngine.UI.Text>(text).transform.SetParent(notice, false);
            }
            // Its own popup for diamonds, shown over it.
            dailyChallenge.Set("instantBuyDiamondPopupView", StoreWiring.InstantBuyPopup(dailyChallenge));

            // Signs a player with a stored login token back in to Facebook at start; it outlives
            // the scene, so the menu makes it only when none is left from an earlier load.
            if (Object.FindObjectOfType<SocialLoginTrigger>() == null)
            {
                Make<SocialLoginTrigger>();
            }
        };
    }
}
