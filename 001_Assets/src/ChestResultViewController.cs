/*
 * Shown after a finished race (ResultsViewController pushes it on Next): the finished race counts
 * towards the race chest of the world map, whose progress it shows; Continue or Back goes to the
 * main menu screen the game mode returns to.
 */
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public sealed class ChestResultViewController : TSViewController
{
    [SerializeField]
    private Text textRacesCount;

    [SerializeField]
    private GameObject objectChestReady;

    [SerializeField]
    private GameObject objectChestNotReady;

    /// <summary>
    /// Set on the first appearance so that the race adds to the chest count once per view, even
    /// when ViewWillAppear runs again.
    /// </summary>
    private bool didCountRace;
    /// <summary>
    /// Set by the first accepted Continue, so later clicks or Back presses cannot start a second
    /// main menu load.
    /// </summary>
    private bool isLeaving;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        if (!didCountRace)
        {
            didCountRace = true;
            PlayerData.Chests.IncrementRaceCount();
            // Saved at once so the counted race is stored before the player leaves.
            Singleton<GameController>.Instance.SavePlayerData();
        }

        // Same target as RaceChestView.
        int targetRaces;
        string val = DataSheet.Settings.Get("chest_race_winamount");
        // A missing, non-numeric, zero or negative setting falls back to 10; for example, "0"
        // gives 10.
        if (string.IsNullOrEmpty(val) || !int.TryParse(val, out targetRaces) || targetRaces <= 0)
        {
            targetRaces = 10;
        }

        int races = PlayerData.Chests.racesCount;
        // With 12 races and a target of 10, the chest counts as ready.
        bool chestReady = races >= targetRaces;

        if (textRacesCount != null)
        {
            // Clamped so the count never shows more than the target; 12 races with a target of 10
            // shows "10 / 10".
            textRacesCount.text = string.Format("{0} / {1}", Mathf.Min(races, targetRaces), targetRaces);
        }
        if (objectChestReady != null)
        {
            objectChestReady.SetActive(chestReady);
        }
        if (objectChestNotReady != null)
        {
            objectChestNotReady.SetActive(!chestReady);
        }
    }

    public override void Back()
    {
        // Back takes the same guarded path as the Continue button.
        OnContinueClick();
    }

    public void OnContinueClick()
    {
        // Ignored while a transition runs or while another view is on top, so a click that arrives
        // late does nothing.
        if (isLeaving || NavigationController == null || NavigationController.IsInTransition || NavigationController.TopViewController != this)
        {
            return;
        }
        isLeaving = true;

        GameController gameController = Singleton<GameController>.Instance;
        // The token picked for each game mode is stored in player data before the load; an unknown
        // mode clears both tokens.
        switch (gameController.GameMode)
        {
            case GameMode.Normal:
                PlayerData.navigateToToken = NavigateToType.Worldmap;
                break;
            case GameMode.UserCreated:
                PlayerData.navigateToToken = PlayerData.userCreatedSource;
                break;
            case GameMode.Multiplayer:
                PlayerData.navigateToToken = NavigateToType.Multiplayer_Lobby;
                break;
            case GameMode.DailyChallenge:
                PlayerData.navigateToToken = NavigateToType.DailyChallenge;
                break;
            default:
                PlayerData.navigateToToken = NavigateToType.None;
                PlayerData.navigateToTokenTwo = NavigateToType.None;
                break;
        }

        gameController.LoadMainMenuScene(false, true, true);
    }
}
