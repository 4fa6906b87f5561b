/*
 * Presents a queue of rewards one at a time, switching between two panels so the previous one
 * plays its out-effects while the next plays its in-effects. SetRewards stores the list before the
 * view appears, ViewDidAppear shows the first reward, and each OK click takes the next one until
 * the list is empty and the view pops. Ad availability queries decide whether the spin-again
 * button is shown. They run on appearance, after a failed ad and when focus returns after a prize
 * wheel reward.
 */
using UnityEngine;
using UnityEngine.UI;

using FENRIREX;

using System;
using System.Collections;
using System.Collections.Generic;

public sealed class RewardViewController: TSViewController {
    [Serializable]
    class RewardPanel {
        public GameObject parentGameObject;
        public Text textRewardValue;
        public Image imageReward;
        public List<TSEffectsGroup> inEffects = new List<TSEffectsGroup>();
        public List<TSEffectsGroup> outEffects = new List<TSEffectsGroup>();


        public void PlayInEffects() {
            for (int i = 0; i < inEffects.Count; ++i) {
                inEffects[i].Play();
            }
        }

        public void PlayOutEffects() {
            for (int i = 0; i < outEffects.Count; ++i) {
                outEffects[i].Play();
            }
        }
    }


    [SerializeField] private Text textRewardTitle, textRewardDescriptionOne, textRewardDescriptionTwo;

    [SerializeField] private RewardPanel rewardPanelOne, rewardPanelTwo, buttonSpinAgain;

    private List<SingleReward> rewardsToShow;
    /// <summary>
    /// Starts at 0, so the first SetReward sets it to 1 and later calls alternate 2, 1, 2. Because
    /// of this, the very first out-effects call lands on panel two.
    /// </summary>
    private int currentRewardPanel = 0;
    /// <summary>
    /// Set when a prize wheel reward is shown; it only controls whether ad availability is queried
    /// again when focus returns.
    /// </summary>
    private bool allowedToShowSpinAgainButton = false;

    private bool isAdAvailable = false;
    /// <summary>
    /// Starts true, so OK clicks are ignored until the first reward's entrance wait has finished.
    /// </summary>
    private bool isShowingRewardAnimation = true;

    RewardManager RewardManager { get { return SingleSceneSingleton<RewardManager>.Instance; } }

    //For our own view lifecycle callbacks
    public override void ViewDidAppear(bool animated) {
        base.ViewDidAppear(animated);

        allowedToShowSpinAgainButton = false;

        // With nothing queued the view closes at once, because ShowNextRewardRoutine would read
        // the first entry of an empty list.
        if (rewardsToShow == null || rewardsToShow.Count == 0) {
			NavigationController.PopViewController(true);
            return;
        }

		// The answer arrives through SetAdAvailability, which shows or hides the spin-again
		// button.
		SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, success => SetAdAvailability(success));

        StartCoroutine(ShowNextRewardRoutine());
    }

    public void OnOkButtonClick() {
        // Clicks made during the entrance wait of ShowNextRewardRoutine are dropped.
        if (isShowingRewardAnimation || NavigationController == null) return;

        if (rewardsToShow == null || rewardsToShow.Count == 0) {
            // SetReward removes each entry as it is shown, so an empty list here means the last
            // reward is on screen; that panel plays its out-effects before the view pops.
            if (currentRewardPanel == 1) {
                rewardPanelOne.PlayOutEffects();
            } else {
                rewardPanelTwo.PlayOutEffects();
            }
			NavigationController.PopViewController(true);
            return;
        }

        StartCoroutine(ShowNextRewardRoutine());
    }

    public void OnSpinAgainButtonClick() {
        if (!isAdAvailable) return;

        SpilAds.Show(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, OnHasWatchedAd);

        FabricEvents.LogShowVideoAdEvent("Spin Again Button");

        // The button is hidden right away, so it cannot be pressed again while the ad is playing.
        buttonSpinAgain.PlayOutEffects();

        if (buttonSpinAgain.parentGameObject != null) {
            buttonSpinAgain.parentGameObject.SetActive(false);
        }
    }

    public void SetRewards(RewardSource source, List<SingleReward> rewardsToShow) {
        string titleTxt = null;
        // IAP and Purchase sources get the item-received title and hide both description lines;
        // every other source gets the reward title and shows them.
        if (source == RewardSource.IAP || source == RewardSource.Purchase) {
            titleTxt = "common_item_received_title_txt";
        } else {
            titleTxt = "common_reward_title_txt";
        }
        textRewardTitle.text = TSLocalization.Instance.GetTranslation(titleTxt);

        textRewardDescriptionOne.gameObject.SetActive(source != RewardSource.IAP && source != RewardSource.Purchase);
        textRewardDescriptionTwo.gameObject.SetActive(source != RewardSource.IAP && source != RewardSource.Purchase);

        // A null or empty list keeps whatever list was stored before. Otherwise the caller's own
        // list is stored and emptied as rewards are shown.
        if (rewardsToShow == null || rewardsToShow.Count == 0) return;

        this.rewardsToShow = rewardsToShow;
    }

    IEnumerator ShowNextRewardRoutine() {
        isShowingRewardAnimation = true;

        // Out-effects play on the panel that is current before SetReward switches panels, and
        // in-effects play on the newly chosen panel.
        if (currentRewardPanel == 1) {
            rewardPanelOne.PlayOutEffects();
        } else {
            rewardPanelTwo.PlayOutEffects();
        }

        SetReward(rewardsToShow[0]);
        
        if (currentRewardPanel == 1) {
            rewardPanelOne.PlayInEffects();
        } else {
            rewardPanelTwo.PlayInEffects();
        }

        // OK clicks stay blocked until this wait ends.
        yield return CoroutineUtil.WaitForSecondsRealtime(0.4F);

        isShowingRewardAnimation = false;
    }

    private void SetReward(SingleReward reward) {
        if (currentRewardPanel == 1) {
            currentRewardPanel = 2;
        } else {
            currentRewardPanel = 1;
        }

        RewardPanel currentRewardPanelObject = null;
        if (currentRewardPanel == 1) {
            currentRewardPanelObject = rewardPanelOne;
        } else {
            currentRewardPanelObject = rewardPanelTwo;
        }

        int rewardValue = 0;
        string iconValue = reward.rewardValue;
        if (reward.rewardType == "prizewheel") {
            allowedToShowSpinAgainButton = true;
        }

        // A prize wheel, a ticket refill or a value that parses as an integer takes its icon from
        // the type; otherwise the value itself names the icon. For example, type coins with value
        // 250 gives iconValue coins and rewardValue 250.
        if (reward.rewardType == "prizewheel" || reward.rewardType == "ticket_refill" || int.TryParse(reward.rewardValue, out rewardValue)) {
            iconValue = reward.rewardType;
        }

        if (reward.rewardType == "pack") {
            // Drops the first five characters of the value, so a pack value needs at least five
            // characters; for the value abcdefg the icon key is fg.
            iconValue = iconValue.Substring(5);
        }

        Sprite s = RewardManager.GetSprite(RewardManager.SpriteSize.Large, reward.rewardType, iconValue);
        currentRewardPanelObject.imageReward.sprite = s;
        if (s != null) {
            // The image is resized to the sprite's own rect.
            currentRewardPanelObject.imageReward.rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        } else {
            Debug.Log("Unable to get sprite! rewardType = " + reward.rewardType + ", rewardValue = " + reward.rewardValue + ", iconValue = " + iconValue);
        }

        // Only a parsed numeric amount is printed: coins with 250 shows 250, while a value that
        // was used as the icon name leaves the text blank.
        if (reward.rewardType != iconValue || reward.rewardType == "prizewheel" || reward.rewardType == "ticket_refill") {
            currentRewardPanelObject.textRewardValue.text = string.Empty;
        } else {
            currentRewardPanelObject.textRewardValue.text = rewardValue.ToString();
        }

        // Removing the front entry is what lets OnOkButtonClick see the end of the queue.
        rewardsToShow.RemoveAt(0);
    }

    bool IsAllowedToShowSpinAgainButton() {
        if(RewardManager == null) return false;
        // Showing the button requires an available ad, a non-empty last wheel identifier, a last
        // wheel that was not itself a spin-again spinner, and no rewarded indexes recorded.
        return isAdAvailable && !RewardManager.LastPrizeWheelWasSpinAgainSpinner && !string.IsNullOrEmpty(RewardManager.LastPrizeWheelIdentifer) && RewardManager.PrizewheelRewardedIndexes.Count == 0;
    }

    void OnHasWatchedAd(bool succes) {
        if (succes) {
			NavigationController.PopViewController(true);

            string prizeWheelName = RewardManager.LastPrizeWheelIdentifer;
            // Clearing the identifier before calling Reward makes later availability checks false
            // until the identifier is set again.
            RewardManager.LastPrizeWheelIdentifer = string.Empty;
            RewardManager.Reward(RewardSource.SpinAgainPrizeWheel, string.Empty, prizeWheelName, string.Empty, null);
        } else {
            // A failed ad triggers a new availability query, which may hide the button or show it
            // again.
            SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, success => SetAdAvailability(success));
        }
    }

    void SetAdAvailability(bool available) {
        isAdAvailable = available;

        if (!IsAllowedToShowSpinAgainButton()) {
            buttonSpinAgain.PlayOutEffects();
        }

        if (buttonSpinAgain.parentGameObject != null) {
            buttonSpinAgain.parentGameObject.SetActive(IsAllowedToShowSpinAgainButton());
        }

        if (IsAllowedToShowSpinAgainButton()) {
            StartCoroutine(ShowButtonSpinAgainEffects());
        }
    }

    IEnumerator ShowButtonSpinAgainEffects() {
        // Waits one frame after the button object is activated before playing its in-effects.
        yield return null;
        buttonSpinAgain.PlayInEffects();
    }

    void OnApplicationFocus(bool isFocused) {
        bool showSpinAgainButtonPossible = allowedToShowSpinAgainButton;
        // Only a shown prize wheel reward causes availability to be queried again on regaining
        // focus, and the query comes after a 0.25 second wait.
        if (isFocused && showSpinAgainButtonPossible) {
            StartCoroutine(ReFocusAdAvailable());
        }
    }

    IEnumerator ReFocusAdAvailable() {
        yield return CoroutineUtil.WaitForSecondsRealtime(0.25F);
        
        SpilAds.RequestAvailable(SpilGames.Unity.Base.SDK.enumAdType.RewardVideo, success => SetAdAvailability(success));
    }
}
