/*
 * Fills a daily challenge prize header: the diamond amount goes into the text, and the reward's
 * other prize type decides whether the character image, the ride image or neither is shown.
 * Missing UI references and missing reward data are skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DailyPrizeObject
{
    public Text prizeText;
    public Image prizeImageCharacter;
    public Image prizeImageRide;

    public void SetHeaderPrize(DataDailyChallengeReward reward)
    {
        if (reward == null || reward.rewardData == null)
            return;
        var diamondAmount = reward.rewardData.diamondAmount;
        if (prizeText != null)
            prizeText.text = diamondAmount.ToString();
        var isCharacter = false;
        var isRide = false;
        // Any other prize type leaves both flags false, so both images are hidden below.
        switch (reward.rewardData.GetOtherPrizeType())
        {
            case "character":
                isCharacter = true;
                break;
            case "ride":
                isRide = true;
                break;
        }
        if (isCharacter)
        {
            // otherPrizes is used as the identifier in the same Resources path that
            // DataCharacter.GetLargeImagePath builds; Resources.Load returns null when no sprite
            // is found there, which clears the image.
            var imagePath = "GUI/Characters/Large/" + (string)reward.rewardData.otherPrizes;
            Sprite image = Resources.Load<Sprite>(imagePath);
            if (prizeImageCharacter != null)
                prizeImageCharacter.sprite = image;
        }
        else if (isRide)
        {
            var imagePath = "GUI/Rides/Large/" + (string)reward.rewardData.otherPrizes;
            Sprite image = Resources.Load<Sprite>(imagePath);
            if (prizeImageRide != null)
                prizeImageRide.sprite = image;
        }
        if (prizeImageCharacter != null)
            prizeImageCharacter.gameObject.SetActive(isCharacter);
        if (prizeImageRide != null)
            prizeImageRide.gameObject.SetActive(isRide);
    }
}
