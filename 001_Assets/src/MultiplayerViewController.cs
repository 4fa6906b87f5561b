/*
 * Lobby screen that lists the player's multiplayer matches as text and starts a race from one of
 * them. Appearing installs a back action in PlayerStatsViewController and requests the match list;
 * disappearing removes that action only if it is still the installed one. Each server call goes
 * through SetBusy(true), its callback clears the flag, and while the flag is set the new-match,
 * match and refresh buttons do nothing. A ready match switches the game to multiplayer mode,
 * resets the selected world and level to 0 and pushes the selection screen at character choice as
 * an Endless selection. Errors show either the no-internet popup or the generic one.
 */
using System.Collections.Generic;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Server.Requests;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The multiplayer lobby (main menu button and the Multiplayer_* return tokens): lists the
/// player's matches, races a match whose turn is the player's, or starts a new match. A match to
/// race goes on to character and ride selection and from there to the endless race.
/// The buttons are wired in the scene: OnNewMatchButtonClick, OnMatchClicked(index),
/// OnRefreshButtonClick, OnBackButtonClick.
/// </summary>
public class MultiplayerViewController : TSViewController
{
    [SerializeField] private SelectionViewController selectionViewController;
    [SerializeField] private Text textMatches;
    [SerializeField] private GameObject loadingSpinner;

    private System.Action externalBackButtonAction;
    /// <summary>
    /// Cleared on each appearance before the refresh sets it again.
    /// </summary>
    private bool isBusy;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private MultiplayerController MultiplayerController { get { return Singleton<MultiplayerController>.Instance; } }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        if (externalBackButtonAction == null)
        {
            // Kept in a field so ViewWillDisappear can compare the installed action against this
            // one.
            externalBackButtonAction = OnBackButtonClick;
        }
        PlayerStatsViewController.CurrentBackAction = externalBackButtonAction;

        isBusy = false;
        RefreshMatches();
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Left alone if another screen has installed its own back action in the meantime.
        if (PlayerStatsViewController.CurrentBackAction == externalBackButtonAction)
        {
            PlayerStatsViewController.CurrentBackAction = null;
        }
        base.ViewWillDisappear(animated);
    }

    private void RefreshMatches()
    {
        SetBusy(true);
        MultiplayerController.ListMatches(OnMatchesListed);
    }

    private void OnMatchesListed(string error)
    {
        SetBusy(false);
        // The list is still drawn after an error, from whatever Matches already holds.
        if (error != null)
        {
            ShowError(error);
        }
        ShowMatches();
    }

    private void ShowMatches()
    {
        if (textMatches == null)
        {
            return;
        }

        List<MatchLobbyInfoObj> matches = MultiplayerController.Matches;
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < matches.Count; i++)
        {
            MatchLobbyInfoObj match = matches[i];
            MatchPlayerObject own = match.GetOwnPlayer();
            MatchPlayerObject other = match.GetOtherPlayer(own);
            // A missing player shows as "?" with 0 wins.
            string otherName = other != null ? other.PlayerName : "?";
            int ownWins = own != null ? own.Wins : 0;
            int otherWins = other != null ? other.Wins : 0;
            // For example, the second match against a player with 3 wins, with 1 own win and the
            // player's turn, gives "2. name  1 - 3  >".
            builder.AppendFormat("{0}. {1}  {2} - {3}{4}", i + 1, otherName, ownWins, otherWins, match.IsOwnTurn() ? "  >" : string.Empty);
            builder.AppendLine();
        }
        textMatches.text = builder.ToString();
    }

    #region Buttons

    public void OnNewMatchButtonClick()
    {
        if (isBusy)
        {
            return;
        }

        SetBusy(true);
        MultiplayerController.FindRandomMatch(OnMatchReady);
    }

    /// <summary>
    /// Races the match at this index of the list when it is the player's turn.
    /// </summary>
    public void OnMatchClicked(int index)
    {
        if (isBusy)
        {
            return;
        }

        List<MatchLobbyInfoObj> matches = MultiplayerController.Matches;
        // An index out of range or a match on the other player's turn is ignored without setting
        // busy.
        if (index < 0 || index >= matches.Count || !matches[index].IsOwnTurn())
        {
            return;
        }

        SetBusy(true);
        MultiplayerController.PlayExistingMatch(matches[index], OnMatchReady);
    }

    public void OnRefreshButtonClick()
    {
        if (isBusy)
        {
            return;
        }

        RefreshMatches();
    }

    public void OnBackButtonClick()
    {
        if (NavigationController != null && !NavigationController.IsInTransition)
        {
            NavigationController.PopViewController(true);
        }
    }

    public override void Back()
    {
        OnBackButtonClick();
    }

    #endregion

    private void OnMatchReady(string error)
    {
        SetBusy(false);
        if (error != null)
        {
            ShowError(error);
            return;
        }

        // The game mode is switched before the selection screen is pushed, so the selection runs
        // in multiplayer mode.
        Singleton<GameController>.Instance.InitializeMultiplayerGameMode();
        PlayerData.selectedLevelIndex = 0;
        PlayerData.selectedWorldIndex = 0;

        if (NavigationController != null && !NavigationController.IsInTransition)
        {
            // Multiplayer races use the Endless selection type, starting at character choice.
            selectionViewController.SetSelection(LevelSelectionType.Endless, SelectionViewController.SelectionType.Character);
            NavigationController.PushViewController(selectionViewController, true);
        }
    }

    private void ShowError(string error)
    {
        // Only the exact ErrorNoNetwork string maps to the no-internet popup.
        PopupUtil.Show(error == WebRequest<BoolResponse>.ErrorNoNetwork ? "error_nointernet" : "error_generic");
    }

    private void SetBusy(bool busy)
    {
        isBusy = busy;
        // The spinner is optional; busy is tracked either way.
        if (loadingSpinner != null)
        {
            loadingSpinner.SetActive(busy);
        }
    }
}
