/*
 * A single day cell in a daily login bonus grid. SetData looks up that day's reward in the data
 * sheet and compares the day number with the player's daily login count to pick which background
 * pairs to show. It then fills the reward sprite and text, and shows a question mark for days a
 * week or more ahead. SetData also stores whether this is the newly received day, which
 * PlayNewRewardEffects reads later, so SetData must run first.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusGridCell : MonoBehaviour
{
    /// <summary>
    /// Set to true only at the end of SetData, and stays false when the day has no login data.
    /// </summary>
    [HideInInspector]
    public bool rewardExists;

    [SerializeField]
    private TSEffectsGroup bounceEffect;

    [SerializeField]
    private Text textDayNumberValue;

    [SerializeField]
    private Image imageDayReceivedBackground;

    [SerializeField]
    private Image imageReceivedBackground;

    [SerializeField]
    private Image imageDayNotReceivedBackground;

    [SerializeField]
    private Image imageNotReceivedBackground;

    [SerializeField]
    private Image imageDayNewReceivedBackground;

    [SerializeField]
    private Image imageNewReceivedBackground;

    [SerializeField]
    private Image imageForeground;

    [SerializeField]
    private Text textRewardValue;

    private bool isNewReceivedReward;

    private ParsedDataSheet DataSheet
    {
        get
        {
            return GameController.DataSheet;
        }
    }

    private PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    public void SetData(int dayNumber)
    {
        DataMonthlyLogin monthlyLoginDataForDay = this.DataSheet.MonthlyLoginData.GetMonthlyLoginDataForDay(dayNumber);
        // Returns before touching any visuals or rewardExists when the data sheet has no entry for
        // this day.
        if (monthlyLoginDataForDay == null)
        {
            return;
        }
        DataReward rewardData = monthlyLoginDataForDay.rewardData;
        this.textDayNumberValue.text = dayNumber.ToString();
        int dailyLoginCount = this.PlayerData.DailyLogins.DailyLoginCount;
        // With a login count of 5, days 1 to 4 are received and day 5 is the new one. Day 5 is not
        // counted as received, so it shows both the not-received and the new backgrounds. Days 6
        // and up show only the not-received pair.
        bool isReceivedReward = dailyLoginCount > dayNumber;
        this.isNewReceivedReward = (dailyLoginCount == dayNumber);
        this.imageDayReceivedBackground.gameObject.SetActive(isReceivedReward);
        this.imageReceivedBackground.gameObject.SetActive(isReceivedReward);
        this.imageDayNotReceivedBackground.gameObject.SetActive(!isReceivedReward);
        this.imageNotReceivedBackground.gameObject.SetActive(!isReceivedReward);
        this.imageDayNewReceivedBackground.gameObject.SetActive(this.isNewReceivedReward);
        this.imageNewReceivedBackground.gameObject.SetActive(this.isNewReceivedReward);
        if (rewardData.IsSingleReward())
        {
            this.textRewardValue.text = rewardData.GetSingleRewardAsString(string.Empty);
        }
        else
        {
            Debug.LogError("Expected a single reward for daily login, but there are multiple in the datasheet!");
        }
        ObscuredString rewardType = rewardData.GetSingleRewardType();
        // The sprite identifier is the other prize when the reward has one, and the reward type
        // otherwise.
        ObscuredString spriteIdentifier = rewardData.HasOtherPrize() ? rewardData.otherPrizes : rewardType;
        // Only days less than seven past the login count reveal their reward. With a count of 5,
        // day 11 shows its reward, while day 12 gets the question mark sprite and an empty text.
        if (dayNumber < dailyLoginCount + 7)
        {
            this.imageForeground.sprite = RewardManager.GetSprite(RewardManager.SpriteSize.Small, rewardType, spriteIdentifier);
            this.textRewardValue.text = rewardData.GetSingleRewardAsString(string.Empty);
        }
        else
        {
            this.imageForeground.sprite = RewardManager.GetSprite(RewardManager.SpriteSize.Small, "questionmark", "questionmark");
            this.textRewardValue.text = string.Empty;
        }
        this.rewardExists = true;
    }

    /// <summary>
    /// Plays only when SetData marked this cell as the day that equals the login count.
    /// </summary>
    public void PlayNewRewardEffects()
    {
        if (this.isNewReceivedReward)
        {
            this.bounceEffect.Play(true);
        }
    }
}
