/*
 * Fills a popup's reward slots with the rewards configured under "facebook_connected" each time it
 * appears. ViewWillAppear calls SetFacebookRewards, which walks the rewards and the serialized
 * containers in step, sets each slot's icon and amount text, and then hides every slot left
 * without a reward. Back routes to OnNo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class FacebookConnectRewardsPopupController : PopupViewController {
  [Serializable]
  public struct FacebookRewardContainer {
    public GameObject mainContainer;
    public Image icon;
    public Text amount;
  }

  [SerializeField]
  private List<FacebookRewardContainer> rewardContainers = new List<FacebookRewardContainer>();

  public override void ViewWillAppear (bool animated) {
    base.ViewWillAppear(animated);
    SetFacebookRewards();
  }

  public override void Back () {
    OnNo();
  }

  private void SetFacebookRewards () {
    var rewards = GameController.DataSheet.General.GetSingleRewardCollectionById("facebook_connected");
    int rewardIndex = 0;
    // Stops at the shorter of the two lists: rewards beyond the container count are not shown, and
    // containers beyond the reward count are hidden by the second loop.
    for (; rewardIndex < rewards.Count && rewardIndex < rewardContainers.Count; rewardIndex++) {
      var singleReward = rewards[rewardIndex];
      // Rewards with fixed amounts (e.g. money, diamonds) will "burst" in image and also show a number next
      // to it. Rewards with random amounts will not - the only option for them is the image.
      int parsingResult = 0;
      var iconValue = singleReward.rewardValue;
      // For prizewheel, ticket_refill or a numeric value, the sprite is looked up by type;
      // otherwise the value itself is the sprite key. Example: type "money", value "500" looks up
      // "money" and keeps 500 in parsingResult.
      if (singleReward.rewardType == "prizewheel" || 
        singleReward.rewardType == "ticket_refill" || 
        int.TryParse(singleReward.rewardValue, out parsingResult)) {
        iconValue = singleReward.rewardType;
      }
      var icon = RewardManager.GetSprite(RewardManager.SpriteSize.Small, singleReward.rewardType, iconValue);
      var container = rewardContainers[rewardIndex];
      container.icon.sprite = icon;
      if (icon != null) {
        // Sizes the icon to the sprite's own pixel rect so differently sized sprites are not
        // stretched.
        rewardContainers[rewardIndex].icon.rectTransform.sizeDelta = new Vector2(icon.rect.width, icon.rect.height);
      } else {
        Debug.Log("Unable to get sprite! rewardType = " + singleReward.rewardType + ", rewardValue = " + singleReward.rewardValue + ", iconValue = " + iconValue);
      }
      // An amount is written only when the sprite was looked up by type for a numeric value, e.g.
      // "500" for the money example; every other case gets an empty label.
      if (singleReward.rewardType != iconValue || singleReward.rewardType == "prizewheel" || singleReward.rewardType == "ticket_refill") {
        rewardContainers[rewardIndex].amount.text = string.Empty;
      } else {
        rewardContainers[rewardIndex].amount.text = parsingResult.ToString();
      }
      rewardContainers[rewardIndex].mainContainer.SetActive(true);
    }
    // Example: 2 rewards and 4 containers leave indices 2 and 3 inactive.
    for (; rewardIndex < rewardContainers.Count; rewardIndex++) {
      rewardContainers[rewardIndex].mainContainer.SetActive(false);
    }
  }
}
