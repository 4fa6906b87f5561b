/*
 * Fills a fixed set of reward panels from a reward list, and plays or rewinds the panels' reveal
 * effects as a group.
 */
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using System.Collections.Generic;

public class ChestRewardView : MonoBehaviour
{
    [SerializeField]
    private List<RewardPanel> chestRewards = new List<RewardPanel>();

    [SerializeField]
    private List<TSEffectsGroup> openChestRewardEffects;

    public void SetRewards(List<SingleReward> rewards)
    {
        int i;
        // Stops at the shorter of the two lists, so rewards beyond the panel count are not shown;
        // i keeps its value for the hiding loop below.
        for (i = 0; i < rewards.Count && i < chestRewards.Count; i++)
        {
            RewardPanel chestReward = chestRewards[i];
            SingleReward singleReward = rewards[i];
            chestRewards[i].gameObject.SetActive(true);

            // s is the sprite key: it becomes the reward type for prizewheel, ticket_refill and
            // numeric values, and keeps the raw value otherwise.
            string s = singleReward.rewardValue;
            int result = 0;
            //Check if reward is a direct reward without a value or a reward that has a reward value but it behave in the same way.
            if (singleReward.rewardType == "prizewheel" ||
                singleReward.rewardType == "ticket_refill" ||
                int.TryParse(singleReward.rewardValue, out result))
            {
                s = singleReward.rewardType;
            }

            //SetSingleReward
            Sprite rewardSprite = RewardManager.GetSprite(RewardManager.SpriteSize.Small, singleReward.rewardType, s);
            chestReward.imageReward.sprite = rewardSprite;
            // Only numeric amounts get a label: type gold with value 50 gives s = gold and the
            // text 50, while a non-numeric value leaves s different from the type and clears the
            // text.
            if (singleReward.rewardType != s || singleReward.rewardType == "prizewheel" || singleReward.rewardType == "ticket_refill")
            {
                chestReward.textRewardValue.text = string.Empty;
            }
            else
            {
                chestReward.textRewardValue.text = result.ToString();
            }
        }

        // Panels left over after the last reward are hidden.
        for (; i < chestRewards.Count; i++)
        {
            chestRewards[i].gameObject.SetActive(false);
        }
    }

    public void ResetAnimation()
    {
        for (int i = 0; i < openChestRewardEffects.Count; i++)
        {
            openChestRewardEffects[i].ResetTweensManual();
        }
    }

    public void PlayAnimation()
    {
        for (int i = 0; i < openChestRewardEffects.Count; i++)
        {
            openChestRewardEffects[i].Play(true);
        }
    }

    [System.Serializable]
    private class RewardPanel
    {
        public GameObject gameObject;

        public Text textRewardValue;

        public Image imageReward;
    }
}
