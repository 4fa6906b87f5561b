/*
 * Shows the missions screen: while it is visible, the shared player stats back button pops it, and
 * once it has appeared it clears the new-achievement flag behind the main menu's missions badge.
 */
using UnityEngine;
using System;

public sealed class MissionsViewController : FENRIREX.TSViewController 
{
    #region Private Fields

    /// <summary>
    /// Created once and reused, so ViewWillDisappear can compare it by reference with the currently
    /// installed back action.
    /// </summary>
    private Action externalBackButtonAction;

    #endregion

    #region TSViewController Functions

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        UpdateUserValues();

        if (externalBackButtonAction == null)
            externalBackButtonAction = OnExternalBackButtonClick;

        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        if (GameController.PlayerData != null)
        {
            // now user has seen achievement, so make notification icon disappear
            GameController.PlayerData.Achievements.completedNewAchievement = false;
        }
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Clears the back action only if this screen still owns it, so an action installed later
        // by another screen is left in place.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }

        base.ViewWillDisappear(animated);
    }

    #endregion

    #region Helper Functions

    private void UpdateUserValues()
    {
    }
    #endregion

    #region Delegate Functions

    private void OnExternalBackButtonClick()
    {
        NavigationController.PopViewController(true);
    }

    #endregion
}
