/*
 * Grants rewards and shows them. One per scene (the menu and the game scenes each hold one, wired to
 * their navigation controller and reward screens); GameController.rewardManager points at the newest.
 * A reward is granted at once through the player data models and saved; its screen is queued and
 * pushed when the screens before it have been closed. RewardScreenIsShowing is true from the call
 * until the last queued screen is closed. IAP rewards are credited by IAPProductManager and are only
 * shown here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public class RewardManager : SingleSceneSingleton<RewardManager>
{
    /// <summary>
    /// Passed to DataReward.GetRewardIconPathByType to pick the icon path for that size.
    /// </summary>
    public enum SpriteSize
    {
        Small,
        Large
    }

    /// <summary>
    /// The chest a Chest reward comes from; set by the chest views just before they call Reward.
    /// </summary>
    public static ChestType activeRewardChestType = ChestType.Unknown;

    /// <summary>
    /// Receives every queued screen. Without it, screens are still prepared but never pushed, and
    /// the onShown callbacks still run.
    /// </summary>
    [SerializeField] private TSNavigationController navigationController;

    [Header("Screens")]
    [SerializeField] private RewardViewController rewardViewController;
    [SerializeField] private ChestRewardViewController chestRewardViewController;
    [SerializeField] private PrizeWheelViewController prizeWheelViewController;
    [SerializeField] private LevelUpViewController levelUpViewController;
    [SerializeField] private DailyBonusViewController dailyBonusViewController;
    [SerializeField] private DailyChallengeRewardViewController dailyChallengeRewardViewController;
    [SerializeField] private FreeRewardViewController freeRewardViewController;
    [SerializeField] private RateAppPromoViewController rateAppPromoViewController;
    [SerializeField] private AppPromoViewController appPromoViewController;

    // Video rewards are named by the cooldown of their button; each button shows this general reward.
    private static readonly Dictionary<string, string> videoRewardIds = new Dictionary<string, string>
    {
        { "ad_watchToEarn_MainMenu", "advertisement_watchvideo" },
        { "ad_watchToEarn_Selection", "advertisement_watchvideo_selection" },
        { "ad_watchToEarn_Store", "advertisement_watchvideo_store" }
    };

    /// <summary>
    /// One queue entry. prepare is called only when the entry reaches the front, so the screen
    /// controller is filled at show time rather than at grant time, and it may return null to show
    /// nothing. onShown runs after the screen has closed, or at once if nothing was pushed.
    /// </summary>
    private class QueuedScreen
    {
        public Func<TSViewController> prepare;
        public Action onShown;
        public int delaySeconds;
    }

    /// <summary>
    /// First in, first out; entries added while the routine runs are shown in the same pass.
    /// </summary>
    private readonly List<QueuedScreen> screenQueue = new List<QueuedScreen>();
    /// <summary>
    /// Set by the first QueueScreen call and cleared when the routine has drained the queue; while
    /// it is set, no second coroutine is started.
    /// </summary>
    private bool isShowingScreens;

    // Wallet reasons with changes queued by the grants, sent by Save.
    private readonly List<string> pendingWalletReasons = new List<string>();

    /// <summary>
    /// Spun prize wheels waiting for PrizeWheelViewController, in order.
    /// </summary>
    public Queue<PrizeOption> PrizewheelRewardedIndexes = new Queue<PrizeOption>();

    /// <summary>
    /// The wheel on screen, set by PrizeWheelViewController; the spin-again button respins it.
    /// </summary>
    public string LastPrizeWheelIdentifer { get; set; }

    /// <summary>
    /// Set only by a SpinAgainPrizeWheel reward and cleared by any other call to Reward with a
    /// DataReward.
    /// </summary>
    public bool LastPrizeWheelWasSpinAgainSpinner { get; private set; }

    /// <summary>
    /// This is also true between QueueScreen and the routine's first frame, and while the last
    /// screen is open, because the flag drops only after the loop ends.
    /// </summary>
    public bool RewardScreenIsShowing
    {
        get { return isShowingScreens || screenQueue.Count > 0; }
    }

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Without a GameController instance the manager still works in its scene but is not
        // reachable through it.
        if (Singleton<GameController>.Instance != null)
        {
            Singleton<GameController>.Instance.rewardManager = this;
        }
    }

    #region Sprites

    public static Sprite GetSprite(SpriteSize size, string type, string value)
    {
        string path = DataReward.GetRewardIconPathByType(size, type, value);
        // An empty path gives null without touching Resources.
        return string.IsNullOrEmpty(path) ? null : Resources.Load<Sprite>(path);
    }

    #endregion

    #region Reward

    /// <summary>
    /// Rewards that the source itself names: the day's login reward (DailyBonus), the level reached
    /// (LevelUp), a respin of wheel generalId (SpinAgainPrizeWheel), the promo screens (Tease...),
    /// else the general reward generalId (a video button's cooldown id stands for its reward).
    /// </summary>
    public void Reward(RewardSource source, string location = "", string generalId = "", string subLocation = "", Action onShown = null)
    {
        // These sources return before the general reward lookup; only SpinAgainPrizeWheel reads
        // generalId, and it uses it as the wheel id.
        switch (source)
        {
            case RewardSource.DailyBonus:
                RewardDailyBonus(location, onShown);
                return;
            case RewardSource.LevelUp:
                RewardLevelUp(location, onShown);
                return;
            case RewardSource.SpinAgainPrizeWheel:
                // This path does not go through the DataReward overload, which would clear the
                // flag, so the flag is set here directly.
                LastPrizeWheelWasSpinAgainSpinner = true;
                SpinPrizeWheel(source, generalId, location);
                Save();
                // A null prepare adds no screen of its own; it only places onShown after the wheel
                // and prize screens that SpinPrizeWheel queued.
                QueueScreen(null, onShown, 0);
                return;
            case RewardSource.TeaseRateApp:
                // The promo screens grant nothing and do not save.
                QueueScreen(() => rateAppPromoViewController, onShown, 0);
                return;
            case RewardSource.TeaseMyDolphinShowApp:
                QueueScreen(() => appPromoViewController, onShown, 0);
                return;
        }

        string rewardId = generalId;
        // For videos the button's cooldown id is mapped to its reward, e.g. "ad_watchToEarn_Store"
        // becomes "advertisement_watchvideo_store"; ids outside the map are used as general ids
        // unchanged.
        if (source == RewardSource.Video && rewardId != null && videoRewardIds.ContainsKey(rewardId))
        {
            rewardId = videoRewardIds[rewardId];
        }

        DataGeneral general = string.IsNullOrEmpty(rewardId) ? null : DataSheet.General.GetById(rewardId);
        // A missing entry is logged and onShown still runs, so the caller's continuation happens
        // even when nothing is granted.
        if (general == null || general.rewardData == null)
        {
            Debug.LogError("RewardManager: no reward found for " + source + " \"" + generalId + "\"");
            if (onShown != null)
            {
                onShown();
            }
            return;
        }

        Reward(source, general.rewardData, location, subLocation, onShown);
    }

    /// <summary>
    /// Grants the reward (IAP only shows it) and queues the screen that matches the source.
    /// </summary>
    public void Reward(RewardSource source, DataReward reward, string location, string subLocation = "", Action onShown = null, int delaySeconds = 0)
    {
        // A null reward grants and shows nothing, and calls onShown at once, outside the screen
        // queue.
        if (reward == null)
        {
            if (onShown != null)
            {
                onShown();
            }
            return;
        }

        if (source == RewardSource.Chest)
        {
            FabricEvents.LogOpenedRewardChest(activeRewardChestType);
        }

        List<SingleReward> rewards = reward.CreateRewardCollection();
        // For IAP the screen is queued but nothing is granted or saved here.
        bool grant = source != RewardSource.IAP;
        if (source != RewardSource.SpinAgainPrizeWheel)
        {
            LastPrizeWheelWasSpinAgainSpinner = false;
        }

        Func<TSViewController> prepare;
        if (source == RewardSource.Chest)
        {
            // The chest type is copied now, so a later change to activeRewardChestType before the
            // screen is prepared does not alter this screen.
            ChestType chestType = activeRewardChestType;
            // Each screen gets its own copy of the list, separate from the list that is granted
            // below.
            List<SingleReward> shown = new List<SingleReward>(rewards);
            prepare = () => ShowChest(chestType, shown);
        }
        else if (source == RewardSource.DailyChallenge)
        {
            List<SingleReward> shown = new List<SingleReward>(rewards);
            prepare = () => ShowDailyChallengeReward(shown);
        }
        else
        {
            List<SingleReward> shown = new List<SingleReward>(rewards);
            prepare = () => ShowRewardList(source, shown);
        }
        // No screen appears during this call: the routine yields a frame first, so the grant and
        // save below always run before any screen is pushed.
        QueueScreen(prepare, onShown, delaySeconds);

        if (grant)
        {
            // Wheels are spun after the main screen is queued, so their screens follow it.
            GrantAll(source, rewards, location);
            Save();
        }
    }

    /// <summary>
    /// The come-back reward: the ride of the notification, unlocked and shown on the free reward screen.
    /// </summary>
    public void RewardPushNotification(string rideId)
    {
        DataRide ride = DataSheet.Rides.GetRideById(rideId);
        // An unknown ride, or one already unlocked, is ignored entirely, with no grant, no save
        // and no screen.
        if (ride == null || PlayerData.RideUnlocks.GetRideById(rideId) != null)
        {
            return;
        }

        string location = TSSceneManager.IsActiveScene("MainMenu") ? "Menu" : "Ingame";
        string reason = SpilWalletUtil.GetRewardReasonString(RewardSource.Other, location);
        PlayerData.RideUnlocks.UnlockRide(ride.identifier, ride.group, reason, location);
        // This is sent and saved at once rather than through Save, so pendingWalletReasons is
        // untouched and no currency event is raised.
        SpilWalletUtil.SendWalletEvent(reason);
        Singleton<GameController>.Instance.SavePlayerData(true);

        SingleReward shown = new SingleReward(DataReward.C_RIDE, ride.identifier);
        QueueScreen(() =>
        {
            if (freeRewardViewController != null)
            {
                freeRewardViewController.SetReward(shown);
            }
            // A missing controller is returned as null, which the routine treats as no screen.
            return freeRewardViewController;
        }, null, 0);
    }

    /// <summary>
    /// The first ride the player has not got that is neither an IAP nor part of a pack.
    /// </summary>
    public DataRide GetNextAvailableFreeRideReward()
    {
        // Null when the data sheet or the player data is missing, or when the sheet returns no
        // locked ride id.
        if (DataSheet == null || PlayerData == null)
        {
            return null;
        }

        string rideId = DataSheet.Rides.GetNextLockedRideIdentifier();
        return string.IsNullOrEmpty(rideId) ? null : DataSheet.Rides.GetRideById(rideId);
    }

    private void RewardDailyBonus(string location, Action onShown)
    {
        // The login count serves as the day number for the monthly login table.
        int day = PlayerData.DailyLogins.DailyLoginCount;
        DataMonthlyLogin dayData = DataSheet.MonthlyLoginData.GetMonthlyLoginDataForDay(day);

        // The screen is queued and Save runs even when the day has no reward data.
        QueueScreen(() => dailyBonusViewController, onShown, 0);

        if (dayData != null && dayData.rewardData != null)
        {
            GrantAll(RewardSource.DailyBonus, dayData.rewardData.CreateRewardCollection(), location);
        }
        Save();
    }

    private void RewardLevelUp(string location, Action onShown)
    {
        int previousLevel = PlayerData.Experience.PreviousLevel;
        int level = PlayerData.Experience.PlayerLevel;

        List<SingleReward> rewards = new List<SingleReward>();
        List<DataUserLevel> levels = DataSheet.UserLevels.data;
        for (int i = 0; i < levels.Count; i++)
        {
            // Every user level strictly above the previous level and up to the current one
            // contributes its rewards. For example, a jump from 3 to 5 collects those of levels 4
            // and 5, in table order.
            if (levels[i].level > previousLevel && levels[i].level <= level && levels[i].rewardData != null)
            {
                rewards.AddRange(levels[i].rewardData.CreateRewardCollection());
            }
        }

        List<SingleReward> shown = new List<SingleReward>(rewards);
        QueueScreen(() =>
        {
            if (levelUpViewController != null)
            {
                levelUpViewController.SetRewards(shown);
            }
            return levelUpViewController;
        }, onShown, 0);

        GrantAll(RewardSource.LevelUp, rewards, location);
        Save();
    }

    #endregion

    #region Granting

    /// <summary>
    /// Grants run in list order; wheel rewards among them queue their screens in that same order.
    /// </summary>
    private void GrantAll(RewardSource source, List<SingleReward> rewards, string location)
    {
        for (int i = 0; i < rewards.Count; i++)
        {
            Grant(source, rewards[i], location);
        }
    }

    private void Grant(RewardSource source, SingleReward reward, string location)
    {
        if (reward == null)
        {
            return;
        }

        // All rewards of one source and location share a reason, so they collapse into one pending
        // wallet event.
        string reason = SpilWalletUtil.GetRewardReasonString(source, location);
        string value = reward.rewardValue;
        int amount;
        // A value that is not a number leaves amount at 0.
        int.TryParse(value, out amount);
        bool queuesWalletEvent = true;

        switch (reward.rewardType)
        {
            case DataReward.C_DIAMOND:
                PlayerData.Currencies.AddDiamonds(amount, reason, location, true, false);
                break;
            case DataReward.C_GOLD:
                PlayerData.Currencies.AddGold(amount, reason, location, true, false);
                break;
            case DataReward.C_TICKET:
                PlayerData.Currencies.AddTickets(amount, reason, location, true, false);
                break;
            case DataReward.C_TICKETREFILL:
                // Adds only what is missing up to the maximum; e.g. a maximum of 5 with 3 held
                // adds 2. A full or overfull ticket count adds nothing and queues no event.
                int missing = PlayerData.Experience.PlayerMaxTickets - (int)PlayerData.Currencies.currencyData.ticketAmount;
                if (missing > 0)
                {
                    PlayerData.Currencies.AddTickets(missing, reason, location, true, false);
                }
                queuesWalletEvent = missing > 0;
                break;
            case DataReward.C_XP:
                // XP queues no wallet event.
                PlayerData.Experience.AddExperience(amount, true, true);
                queuesWalletEvent = false;
                break;
            case DataReward.C_CHARACTER:
                // "CH_ALL" unlocks every character; any other value must name a character in the
                // sheet, or nothing is unlocked and no event is queued.
                if (value == "CH_ALL")
                {
                    PlayerData.CharacterUnlocks.UnlockAllCharacters(reason, location);
                }
                else
                {
                    DataCharacter character = DataSheet.Characters.GetCharacterById(value);
                    queuesWalletEvent = character != null;
                    if (character != null)
                    {
                        PlayerData.CharacterUnlocks.UnlockCharacter(character.identifier, character.group, reason, location);
                    }
                }
                break;
            case DataReward.C_RIDE:
                if (value == "RI_ALL")
                {
                    PlayerData.RideUnlocks.UnlockAllRides(reason, location);
                }
                else
                {
                    DataRide ride = DataSheet.Rides.GetRideById(value);
                    queuesWalletEvent = ride != null;
                    if (ride != null)
                    {
                        PlayerData.RideUnlocks.UnlockRide(ride.identifier, ride.group, reason, location);
                    }
                }
                break;
            case DataReward.C_TRACKPIECE:
                if (value == "TP_ALL")
                {
                    PlayerData.TrackPieces.UnlockAllPieces(reason, location);
                }
                else
                {
                    // An owned piece queues no event, and the short-circuit keeps UnlockPiece from
                    // running for it; an event is queued only when UnlockPiece returns true.
                    queuesWalletEvent = !PlayerData.TrackPieces.IsPieceUnlocked(value) && PlayerData.TrackPieces.UnlockPiece(value, reason, location);
                }
                break;
            case DataReward.C_PACK:
                int packId = 0;
                // The pack id is read from the value after its first five characters; a value that
                // is too short, not numeric there, or names no pack in the sheet buys nothing.
                queuesWalletEvent = value.Length > 5 && int.TryParse(value.Substring(5), out packId) && DataSheet.IAPPacks.GetById(packId) != null;
                if (queuesWalletEvent)
                {
                    PlayerData.Packs.PurchasePack(packId, DateTime.UtcNow, reason, location, false);
                }
                break;
            case DataReward.C_PRIZEWHEEL:
                // A wheel found inside a respin keeps the respin source; any other source spins as
                // PrizeWheel.
                SpinPrizeWheel(source == RewardSource.SpinAgainPrizeWheel ? source : RewardSource.PrizeWheel, value, location);
                queuesWalletEvent = false;
                break;
            default:
                queuesWalletEvent = false;
                break;
        }

        // Each reason is queued once per Save, however many rewards used it.
        if (queuesWalletEvent && !pendingWalletReasons.Contains(reason))
        {
            pendingWalletReasons.Add(reason);
        }
    }

    /// <summary>
    /// Picks the winning option of wheel id by weight, grants it and queues the wheel and the prize.
    /// </summary>
    private void SpinPrizeWheel(RewardSource source, string wheelId, string location)
    {
        DataPrizeWheel wheel = DataSheet.PrizeWheel.GetById(wheelId);
        // An unknown or empty wheel is logged and queues nothing, so neither the wheel screen nor
        // the prize screen appears.
        if (wheel == null || wheel.options.Count == 0)
        {
            Debug.LogError("RewardManager: unknown prize wheel " + wheelId);
            return;
        }

        // Negative weights count as zero, and fractional weights are truncated.
        int totalWeight = 0;
        for (int i = 0; i < wheel.options.Count; i++)
        {
            totalWeight += Mathf.Max(0, (int)wheel.options[i].weight);
        }

        int index = 0;
        // The integer Range excludes its upper bound. With weights 1, 3 and 6, the roll is 0 to 9:
        // 0 picks the first option, 1 to 3 the second and 4 to 9 the third. If all weights are 0,
        // the roll is 0, nothing matches, and index stays 0.
        int roll = UnityEngine.Random.Range(0, Mathf.Max(1, totalWeight));
        for (int i = 0; i < wheel.options.Count; i++)
        {
            int weight = Mathf.Max(0, (int)wheel.options[i].weight);
            if (roll < weight)
            {
                index = i;
                break;
            }
            roll -= weight;
        }

        // Enqueued before the wheel screen is queued, so this queue's order matches the order in
        // which wheel screens appear.
        PrizewheelRewardedIndexes.Enqueue(new PrizeOption(wheelId, index));
        QueueScreen(() => prizeWheelViewController, null, 0);

        // The prize is granted only after both screens are queued, so any wheel inside the prize
        // shows after this prize screen.
        List<SingleReward> prize = new DataReward(wheel.options[index]).CreateRewardCollection();
        List<SingleReward> shown = new List<SingleReward>(prize);
        QueueScreen(() => ShowRewardList(source, shown, true), null, 0);

        GrantAll(source, prize, location);
    }

    private void Save()
    {
        // Each distinct reason is sent once; then the player data is saved and the currency update
        // event is raised.
        for (int i = 0; i < pendingWalletReasons.Count; i++)
        {
            SpilWalletUtil.SendWalletEvent(pendingWalletReasons[i]);
        }
        pendingWalletReasons.Clear();
        // Save runs even when nothing changed, e.g. for a daily bonus day without reward data.
        Singleton<GameController>.Instance.SavePlayerData(true);
        PlayerData.Currencies.RaiseUpdateCurrencyEventManually();
    }

    #endregion

    #region Screens

    private TSViewController ShowRewardList(RewardSource source, List<SingleReward> rewards, bool fromPrizeWheel = false)
    {
        if (!fromPrizeWheel)
        {
            // Only the prize of a wheel offers to spin that wheel again.
            LastPrizeWheelIdentifer = string.Empty;
        }

        // An empty list or a missing controller skips the screen, but the routine still runs
        // onShown.
        if (rewardViewController == null || rewards.Count == 0)
        {
            return null;
        }
        rewardViewController.SetRewards(source, new List<SingleReward>(rewards));
        return rewardViewController;
    }

    private TSViewController ShowChest(ChestType chestType, List<SingleReward> rewards)
    {
        if (chestRewardViewController == null)
        {
            return null;
        }
        chestRewardViewController.SetRewards(chestType, rewards);
        return chestRewardViewController;
    }

    private TSViewController ShowDailyChallengeReward(List<SingleReward> rewards)
    {
        if (dailyChallengeRewardViewController == null)
        {
            return null;
        }
        // The rank is set only when a DailyChallengeController exists; otherwise the view keeps
        // its current rank text.
        if (Singleton<DailyChallengeController>.Instance != null)
        {
            dailyChallengeRewardViewController.SetRankText(Singleton<DailyChallengeController>.Instance.LastRank);
        }
        dailyChallengeRewardViewController.SetRewards(rewards);
        return dailyChallengeRewardViewController;
    }

    private void QueueScreen(Func<TSViewController> prepare, Action onShown, int delaySeconds)
    {
        screenQueue.Add(new QueuedScreen { prepare = prepare, onShown = onShown, delaySeconds = delaySeconds });
        // Only a call made while no routine is running starts one; later calls just append.
        if (!isShowingScreens)
        {
            isShowingScreens = true;
            StartCoroutine(ShowScreensRoutine());
        }
    }

    private IEnumerator ShowScreensRoutine()
    {
        // Let the caller finish first; the screen flag is already up.
        yield return null;

        while (screenQueue.Count > 0)
        {
            QueuedScreen next = screenQueue[0];
            // Removed before preparing, so while this screen is open RewardScreenIsShowing rests
            // on isShowingScreens alone.
            screenQueue.RemoveAt(0);

            if (next.delaySeconds > 0)
            {
                // The wait comes before prepare, so the screen is filled with the state as it is
                // after the delay.
                yield return CoroutineUtil.WaitForSecondsRealtime(next.delaySeconds);
            }

            TSViewController screen = next.prepare != null ? next.prepare() : null;
            if (screen != null && navigationController != null)
            {
                navigationController.PushViewController(screen, true);
                // After one frame, the loop waits while the controller is in a transition or the
                // screen is still on its stack; the screen counts as closed once it has been
                // popped.
                yield return null;
                while (navigationController != null && (navigationController.IsInTransition || navigationController.NavigationStack.Contains(screen)))
                {
                    yield return null;
                }
            }

            if (next.onShown != null)
            {
                // A reward granted from this callback is appended to the queue and shown by this
                // same loop.
                next.onShown();
            }
        }

        // The flag is cleared only after the queue is empty; a later QueueScreen call then starts
        // a new routine.
        isShowingScreens = false;
    }

    #endregion
}
