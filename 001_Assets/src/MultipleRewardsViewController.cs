/*
 * Base of the screens that show several rewards at once (level up, daily challenge rank reward).
 * RewardManager hands it the rewards before pushing it; Continue or Back closes it.
 */
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public class MultipleRewardsViewController : TSViewController
{
    [SerializeField]
    private ChestRewardView rewardsView;

    private List<SingleReward> rewards = new List<SingleReward>();

    protected PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    protected ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public void SetRewards(List<SingleReward> rewards)
    {
        this.rewards = rewards ?? new List<SingleReward>();
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        if (rewardsView != null)
        {
            rewardsView.gameObject.SetActive(rewards.Count > 0);
            rewardsView.SetRewards(rewards);
            rewardsView.PlayAnimation();
        }
    }

    public override void Back()
    {
        OnContinueClick();
    }

    public void OnContinueClick()
    {
        if (NavigationController != null && NavigationController.LocalTopViewController == this && IsInTransition == false)
        {
            NavigationController.PopViewController(true);
        }
    }
}
