/*
 * Show stores the target, the stat number and the callbacks, then UpdateValues derives every label
 * and button from the player's current level of that stat and the data sheet's entry for the next
 * level. The gold path buys through PurchaseStatWithGold, saves and refreshes the view. The video
 * path, which callers can also start directly, writes an upgrade counter one level higher and then
 * always asks to close, whether or not the video was watched. A stat is maxed at
 * MaximumUpgradeLevel or when the data sheet has no entry for the next level. Closing is only
 * requested through OnBoostViewCloseRequest.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup that upgrades one stat of the owned character or ride shown on the selection screen
/// by one level: for gold (the data sheet's price of the next level), or by watching a video when
/// the next level is a video step. Not enough gold hands the cost to the not-enough-gold callback.
/// </summary>
public sealed class SelectionBoostView : BoostView
{
    /// <summary>
    /// A hard cap applied on top of the data sheet's own level table.
    /// </summary>
    private const int MaximumUpgradeLevel = 10;

    [SerializeField] private Text textLevel;
    [SerializeField] private Text textGoldCost;
    [SerializeField] private GameObject buttonUpgradeGold;
    [SerializeField] private GameObject buttonUpgradeVideo;
    [SerializeField] private GameObject objectMaxLevel;
    [SerializeField] private StatUpgradeDescription descriptionOne;
    [SerializeField] private StatUpgradeDescription descriptionTwo;

    public event Action OnBoostViewCloseRequest;

    /// <summary>
    /// Set by Show; ShowAdAndUpgradeStat overwrites only data, unlock and statNumber and leaves the
    /// stored callbacks as they are.
    /// </summary>
    private DataSelectable data;
    private PlayerSelectableUnlock unlock;
    private int statNumber;
    /// <summary>
    /// Cleared when a video starts and set again only by Show or UpdateAdAvailable, so a second
    /// click on the video button returns early.
    /// </summary>
    private bool isVideoAvailable;
    private Action onStatUpgraded;
    private Action<int> onNotEnoughGold;

    private bool IsCharacter { get { return data is DataCharacter; } }

    /// <summary>
    /// Location string sent with the wallet and analytics events.
    /// </summary>
    private string Location { get { return IsCharacter ? "Character Selection" : "Ride Selection"; } }

    public void Show(DataSelectable data, PlayerSelectableUnlock unlock, int statNumber, bool isVideoAvailable, Action onStatUpgraded, Action<int> onNotEnoughGold)
    {
        this.data = data;
        this.unlock = unlock;
        this.statNumber = statNumber;
        this.isVideoAvailable = isVideoAvailable;
        this.onStatUpgraded = onStatUpgraded;
        this.onNotEnoughGold = onNotEnoughGold;

        // The values are filled in before the object is activated and the show routine starts.
        UpdateValues();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        StartCoroutine(ShowRoutine());
    }

    /// <summary>
    /// Plays a video and, when it was watched, raises the stat one level for free.
    /// </summary>
    public void ShowAdAndUpgradeStat(DataSelectable data, PlayerSelectableUnlock unlock, int statNumber, Action onUpgradedWithVideo)
    {
        this.data = data;
        this.unlock = unlock;
        this.statNumber = statNumber;

        // The callback gets whether the video was watched; only then is the stat raised, and the
        // wallet event and save follow only a successful upgrade.
        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, (bool watched) =>
        {
            if (watched && UpgradeStatOneLevel())
            {
                SpilWalletUtil.SendWalletEvent(SpilWalletUtil.Reason_RewardAds);
                Singleton<GameController>.Instance.SavePlayerData();
            }
            // Runs even when the video was not watched or the upgrade failed; the view then asks
            // to close.
            if (onUpgradedWithVideo != null)
            {
                onUpgradedWithVideo();
            }
            RequestClose();
        });
    }

    public void UpdateAdAvailable(bool isVideoAvailable)
    {
        this.isVideoAvailable = isVideoAvailable;
        // Only a showing view refreshes now; Show fills in the values anyway.
        if (IsShowing)
        {
            UpdateValues();
        }
    }

    public void OnUpgradeWithGoldButtonClick()
    {
        if (data == null || unlock == null || IsMaxLevel())
        {
            return;
        }

        // Price of the level above the current one, e.g. at level 4 the price of level 5.
        int cost = GetNextLevelGoldCost();
        // Without enough gold the callback gets the cost and nothing is spent.
        if (!PlayerData.Currencies.HasEnoughGoldForValue(cost))
        {
            if (onNotEnoughGold != null)
            {
                onNotEnoughGold(cost);
            }
            return;
        }

        // PurchaseStatWithGold does the spending; a false result leaves the view unchanged and
        // nothing is saved.
        bool upgraded = IsCharacter
            ? PlayerData.CharacterUnlocks.PurchaseStatWithGold(data.identifier, statNumber, SpilWalletUtil.Reason_ItemUpgrade, Location)
            : PlayerData.RideUnlocks.PurchaseStatWithGold(data.identifier, statNumber, SpilWalletUtil.Reason_ItemUpgrade, Location);
        if (!upgraded)
        {
            return;
        }

        // Saved before the view refreshes and the caller is told.
        Singleton<GameController>.Instance.SavePlayerData();
        UpdateValues();
        if (onStatUpgraded != null)
        {
            onStatUpgraded();
        }
    }

    public void OnUpgradeWithVideoButtonClick()
    {
        if (!isVideoAvailable || data == null || unlock == null || IsMaxLevel())
        {
            return;
        }
        // Cleared before the video starts, so further clicks return early while it plays.
        isVideoAvailable = false;
        FabricEvents.LogShowVideoAdEvent(Location);
        // Passing onStatUpgraded along tells the caller about a video upgrade the same way as
        // about a gold purchase.
        ShowAdAndUpgradeStat(data, unlock, statNumber, onStatUpgraded);
    }

    public void OnCloseButtonClick()
    {
        RequestClose();
    }

    private void RequestClose()
    {
        if (OnBoostViewCloseRequest != null)
        {
            OnBoostViewCloseRequest();
        }
    }

    private int GetCurrentLevel()
    {
        if (data == null)
        {
            return 0;
        }
        return IsCharacter
            ? PlayerData.CharacterUnlocks.GetCurrentStatLevel(data.identifier, statNumber)
            : PlayerData.RideUnlocks.GetCurrentStatLevel(data.identifier, statNumber);
    }

    private bool IsMaxLevel()
    {
        int level = GetCurrentLevel();
        // e.g. a sheet whose last entry is level 8 maxes the stat at 8, and a sheet that goes past
        // 10 still stops at 10.
        return level >= MaximumUpgradeLevel || DataSheet.StatUpgrades.GetStatUpgradeForLevel(level + 1) == null;
    }

    private int GetNextLevelGoldCost()
    {
        return DataSheet.StatUpgrades.GetGoldCostForUpgrade(GetCurrentLevel() + 1);
    }

    private bool NextLevelIsVideoStep()
    {
        DataStatUpgrade next = DataSheet.StatUpgrades.GetStatUpgradeForLevel(GetCurrentLevel() + 1);
        if (next == null)
        {
            return false;
        }
        // IsCharacter picks the character or the ride column of the effect table.
        DataStatUpgrade.StatEffect effect = next.GetStatEffect(IsCharacter, statNumber);
        return effect != null && effect.isAdVideo;
    }

    private bool UpgradeStatOneLevel()
    {
        if (data == null || IsMaxLevel())
        {
            return false;
        }
        // The unlock stores a counter above the starting level, not the level itself: e.g.
        // starting level 3 and current level 5 give counter 5 + 1 - 3 = 3, which is level 6.
        int counter = GetCurrentLevel() + 1 - GetStartingLevel();
        return IsCharacter
            ? PlayerData.CharacterUnlocks.UnlockStatTo(data.identifier, statNumber, counter, SpilWalletUtil.Reason_RewardAds, Location)
            : PlayerData.RideUnlocks.UnlockStatTo(data.identifier, statNumber, counter, SpilWalletUtil.Reason_RewardAds, Location);
    }

    private int GetStartingLevel()
    {
        // Stat numbers run from 1 to 3; any other number has starting level 0.
        switch (statNumber)
        {
            case 1: return data.startingStatOne;
            case 2: return data.startingStatTwo;
            case 3: return data.startingStatThree;
        }
        return 0;
    }

    private void UpdateValues()
    {
        if (data == null)
        {
            return;
        }

        int level = GetCurrentLevel();
        bool isMax = IsMaxLevel();
        // A maxed stat never counts as a video step.
        bool videoStep = !isMax && NextLevelIsVideoStep();

        if (textLevel != null)
        {
            textLevel.text = level.ToString();
        }
        if (textGoldCost != null)
        {
            textGoldCost.text = isMax ? string.Empty : GetNextLevelGoldCost().ToString();
        }
        if (buttonUpgradeGold != null)
        {
            // At most one of the gold button, the video button and the max marker shows; a video
            // step with no video available shows none of them.
            buttonUpgradeGold.SetActive(!isMax && !videoStep);
        }
        if (buttonUpgradeVideo != null)
        {
            buttonUpgradeVideo.SetActive(!isMax && videoStep && isVideoAvailable);
        }
        if (objectMaxLevel != null)
        {
            objectMaxLevel.SetActive(isMax);
        }

        DataStatUpgrade current = DataSheet.StatUpgrades.GetStatUpgradeForLevel(level);
        DataStatUpgrade next = isMax ? null : DataSheet.StatUpgrades.GetStatUpgradeForLevel(level + 1);
        DataStatUpgrade.StatEffect currentEffect = current != null ? current.GetStatEffect(IsCharacter, statNumber) : null;
        DataStatUpgrade.StatEffect nextEffect = next != null ? next.GetStatEffect(IsCharacter, statNumber) : null;
        // Missing effects count as 0.
        float currentOne = currentEffect != null ? currentEffect.descriptiveValue1 : 0f;
        float currentTwo = currentEffect != null ? currentEffect.descriptiveValue2 : 0f;
        if (descriptionOne != null)
        {
            // Each description gets the current value and the gain to the next level, e.g. 12 now
            // and 15 next gives (12, 3); a maxed stat gets a gain of 0.
            descriptionOne.SetValues(currentOne, nextEffect != null ? nextEffect.descriptiveValue1 - currentOne : 0f);
        }
        if (descriptionTwo != null)
        {
            descriptionTwo.SetValues(currentTwo, nextEffect != null ? nextEffect.descriptiveValue2 - currentTwo : 0f);
        }
    }
}
