/*
 * Drives the start button of the selection screen. UpdateDisplay stores the level type and shows
 * its ticket cost, and UpdateStartButton chooses between the plain start button and the
 * start-with-video button. OnStartLevelButtonClicked is the single entry point into a race: it may
 * divert to an offer popup first, then starts the game mode that matches the level type.
 * OnNotEnoughTickets is handed to the game controller as the shortage callback, and a watched
 * video re-enters the start with all offers skipped. Init must run before a start click, because
 * the offers and the store are opened through the stored view controller.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start panel of the selection screen: shows what the race costs and starts it for the level
/// type being chosen for. Before a campaign level it first offers the level's recommended ride as a
/// try-out and then the recommended stat boost; both popups come back here with those offers
/// skipped. Not enough tickets opens the not-enough-tickets choice (video or store).
/// </summary>
public sealed class SelectionStartController : MonoBehaviour
{
    [SerializeField] private Text textTicketCost;
    [SerializeField] private GameObject objectTicketCost;
    [SerializeField] private GameObject buttonStart;
    [SerializeField] private GameObject buttonStartWithVideo;

    private SelectionViewController selectionViewController;
    private LevelSelectionType levelType = LevelSelectionType.None;
    /// <summary>
    /// Remembered so that UpdateDisplay, which has no video flag of its own, can refresh the
    /// buttons with the last known ad availability.
    /// </summary>
    private bool isVideoAvailable;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    public void Init(SelectionViewController selectionViewController)
    {
        this.selectionViewController = selectionViewController;
    }

    public void UpdateDisplay(LevelSelectionType levelType, bool forced)
    {
        this.levelType = levelType;

        int ticketCost = GetTicketCost();
        if (textTicketCost != null)
        {
            textTicketCost.text = ticketCost.ToString();
        }
        if (objectTicketCost != null)
        {
            objectTicketCost.SetActive(ticketCost > 0);
        }
        UpdateStartButton(isVideoAvailable);
    }

    public void UpdateStartButton(bool isVideoAvailable)
    {
        this.isVideoAvailable = isVideoAvailable;
        // Without player data the buttons keep whatever state they had.
        if (PlayerData == null)
        {
            return;
        }
        bool hasTickets = PlayerData.Currencies.HasEnoughTicketsForValue(GetTicketCost());
        if (buttonStart != null)
        {
            // Example: cost 3, one ticket, video available gives only the video button. With no
            // video available the plain start stays visible even without tickets, and the start
            // call then receives OnNotEnoughTickets.
            buttonStart.SetActive(hasTickets || !isVideoAvailable);
        }
        if (buttonStartWithVideo != null)
        {
            buttonStartWithVideo.SetActive(!hasTickets && isVideoAvailable);
        }
    }

    public void OnStartButtonClick()
    {
        // A plain start skips neither offer.
        OnStartLevelButtonClicked(false, false, false);
    }

    public void OnStartWithVideoButtonClick()
    {
        if (!isVideoAvailable)
        {
            return;
        }
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnVideoWatchedForStart);
    }

    public void OnStartLevelButtonClicked(bool startedWithVideo, bool skipRecommendedBoost, bool skipTryOutRecommended)
    {
        // Starting is ignored while a store purchase is in progress.
        if (UnityIAP.IsPurchasing)
        {
            return;
        }

        // The offers are shown only for Normal levels with no tutorial running. The try-out is
        // checked before the boost, so the boost is offered only once the try-out has been skipped
        // or does not apply.
        if (levelType == LevelSelectionType.Normal && TutorialManager.TutorialState == TutorialState.NONE)
        {
            if (!skipTryOutRecommended && ShouldOfferRecommendedRide())
            {
                selectionViewController.ShowTryOutRecommendedRide();
                return;
            }
            if (!skipRecommendedBoost && !MeetsRecommendedStats())
            {
                selectionViewController.ShowRecommendedBoostView();
                return;
            }
        }

        GameController gameController = Singleton<GameController>.Instance;
        switch (levelType)
        {
            case LevelSelectionType.Normal:
                gameController.InitializeNormalGameMode();
                // The last argument is false when the start came from a watched video. A daily
                // challenge always passes false.
                gameController.StartCampaignGameFromMenu(OnNotEnoughTickets, !startedWithVideo);
                break;

            case LevelSelectionType.Endless:
                gameController.InitializeMultiplayerGameMode();
                gameController.StartCampaignGameFromMenu(OnNotEnoughTickets, !startedWithVideo);
                break;

            case LevelSelectionType.DailyChallenge:
                gameController.InitializeDailyChallengeGameMode();
                gameController.StartCampaignGameFromMenu(OnNotEnoughTickets, false);
                break;

            case LevelSelectionType.UserCreated:
            case LevelSelectionType.UserCreatedNoAd:
                gameController.InitializeUserCreatedGameMode();
                // The two user-created types differ only in the fourth argument, which is true for
                // UserCreated.
                gameController.LoadUserCreatedScene(OnNotEnoughTickets, true, true, levelType == LevelSelectionType.UserCreated, !startedWithVideo);
                break;

            case LevelSelectionType.LevelEditorCreate:
            case LevelSelectionType.LevelEditorEdit:
                gameController.InitializeUserCreatedGameMode();
                gameController.LoadGameEditorScene(OnNotEnoughTickets, true, true, false);
                break;
        }
    }

    /// <summary>
    /// Returns 0 while data is not loaded. Daily challenges and the level editor also cost 0, which
    /// hides objectTicketCost, and user-created levels cost a fixed 1 ticket.
    /// </summary>
    private int GetTicketCost()
    {
        if (DataSheet == null || PlayerData == null)
        {
            return 0;
        }
        switch (levelType)
        {
            case LevelSelectionType.Normal:
                return DataSheet.Levels.GetTicketsToPlayById(PlayerData.selectedLevelIndex);
            case LevelSelectionType.Endless:
                return DataSheet.General.GetTicketCostByIdentifier("multiplayer_level");
            case LevelSelectionType.UserCreated:
            case LevelSelectionType.UserCreatedNoAd:
                return 1;
        }
        return 0;
    }

    private bool ShouldOfferRecommendedRide()
    {
        string recommendedRide = DataSheet.Levels.GetRecommendedRideById(PlayerData.selectedLevelIndex);
        if (string.IsNullOrEmpty(recommendedRide))
        {
            return false;
        }
        // A ride the player already owns, or one that is already selected, is never offered.
        if (PlayerData.RideUnlocks.GetRideById(recommendedRide) != null || PlayerData.RideSkinSelections.mainSelectedSkin.identifier == recommendedRide)
        {
            return false;
        }
        // Otherwise the offer needs a free try-out slot and a ride that has not been tried before.
        return PlayerData.TryOuts.IsTryOutAvailable() && !PlayerData.TryOuts.DidTryOutId(recommendedRide);
    }

    private bool MeetsRecommendedStats()
    {
        // A selectable the player does not own (a try-out) cannot be upgraded, so it is not asked
        // to meet the recommendation.
        int level = PlayerData.selectedLevelIndex;
        string rideId = PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        string characterId = PlayerData.CharacterSkinSelections.mainSelectedSkin.identifier;
        // Example: with an unowned ride selected, rideIsEnough is true, so the result depends only
        // on the character.
        bool rideIsEnough = PlayerData.RideUnlocks.GetRideById(rideId) == null || DataSheet.Rides.CheckRecommendedStats(rideId, level);
        bool characterIsEnough = PlayerData.CharacterUnlocks.GetCharacterById(characterId) == null || DataSheet.Characters.CheckRecommendedStats(characterId, level);
        return rideIsEnough && characterIsEnough;
    }

    private void OnNotEnoughTickets()
    {
        // When isVideoAvailable is false, the popup's video choice reports false, and
        // OnVideoWatchedForStart then does nothing.
        TicketUtil.HandleNotEnoughTickets(isVideoAvailable, OnVideoWatchedForStart, OnGoToStore);
    }

    private void OnVideoWatchedForStart(bool watched)
    {
        if (watched)
        {
            // The start is treated as video-paid and both offers are skipped, so the race begins
            // at once.
            OnStartLevelButtonClicked(true, true, true);
        }
    }

    private void OnGoToStore()
    {
        selectionViewController.OnGoToStoreTickets();
    }
}
