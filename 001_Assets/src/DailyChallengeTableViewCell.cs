using EnhancedUI.EnhancedScroller;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeTableViewCell : EnhancedScrollerCellView
{
    private DailyChallengeCellData cachedData;
    private int index;

    private ParsedDataSheet DataSheet => GameController.DataSheet;

    // background images to use for indicated rank positions
    [Header("Sprite References")]
    [SerializeField] Sprite backgroundGoldSprite;
    [SerializeField] Sprite backgroundSilverSprite;
    [SerializeField] Sprite backgroundBronzeSprite;

    [Space]
    [SerializeField] Sprite levelBackgroundGoldSprite;
    [SerializeField] Sprite levelBackgroundSilverSprite;
    [SerializeField] Sprite levelBackgroundBronzeSprite;

    // background colors for alternating odd/even rows & background color for player
    [Header("Background Images.")]
    [SerializeField] Image backgroundImage;
    [SerializeField] Color evenBackgroundColor;
    [SerializeField] Color oddBackgroundColor;
    [SerializeField] Color playerBackgroundColor;

    [Header("(Parent) Game Objects")]
    [SerializeField] GameObject playerLevelParentObj;

    [Header("Images.")]
	[SerializeField] Image characterImage;
	[SerializeField] Image rideImage;
	[SerializeField] Image levelBackgroundImage;

    [Header("Text labels.")]
    [SerializeField] Text playerlevel;
    [SerializeField] Text playername;
    [SerializeField] Text distance;
    [SerializeField] Text rank;
    [SerializeField] Text deltaRankText;

    // Rank status sprites and image to indicate delta in current rank from yesterday's rank
    [Header("Rank Indicator")]
    [SerializeField] Image updownRankImage;
    [SerializeField] Sprite normalRankSprite;
    [SerializeField] Sprite positiveRankSprite;
    [SerializeField] Sprite negativeRankSprite;


    // display the contents associated with a particular data
    public void SetData(int index, DailyChallengeCellData cachedData)
    {
        this.index = index;
        this.cachedData = cachedData;
        UpdateValues();
    }

    // update according to the background and row contents according to cached data
    private void UpdateValues()
    {
        // no info, nothing to update
        if (cachedData == null)
            return;

        // part 1: hide/unhide player levek image if none available
        if (cachedData.PlayerLevel == 0 && playerLevelParentObj != null)
        {
            playerLevelParentObj.SetActive(false);
        }
        else if (playerLevelParentObj != null)
        {
            playerLevelParentObj.SetActive(true);

            if (levelBackgroundImage != null)
            {
                switch (DataSheet.DailyChallengeLeagues.GetLeagueUnlockedForLevel(cachedData.PlayerLevel))
                {
                    case DailyChallengeLeague.Bronze:
                        levelBackgroundImage.sprite = levelBackgroundBronzeSprite;
                        break;
                    case DailyChallengeLeague.Silver:
                        levelBackgroundImage.sprite = levelBackgroundSilverSprite;
                        break;
                    case DailyChallengeLeague.Gold:
                        levelBackgroundImage.sprite = levelBackgroundGoldSprite;
                        break;
                    case DailyChallengeLeague.Diamond:
                        levelBackgroundImage.sprite = levelBackgroundBronzeSprite;
                        break;

                    default:
                        levelBackgroundImage.sprite = levelBackgroundBronzeSprite;
                        break;
                }
            }

            playerlevel.text = cachedData.PlayerLevel.ToString();
        }

        if (!string.IsNullOrEmpty(cachedData.Name))
        {
            playername.text = cachedData.Name;
        }
        else
        {
            playername.text = string.Empty;
        }

        distance.text = Mathf.Round(cachedData.Score) + "m";
        rank.text = cachedData.Rank.ToString();

        int prevRank = cachedData.PreviousRank;
        int deltaRank = cachedData.Rank - prevRank;

        // rank same as yesterday, so disable the delta text and use normal image
        if (deltaRank == 0)
        {
            deltaRankText.gameObject.SetActive(false);
            updownRankImage.sprite = normalRankSprite;
        }
        // rank improved from yesterday, use positive and show delta change
        else if (deltaRank < 0)
        {
            updownRankImage.sprite = positiveRankSprite;
            deltaRankText.text = Mathf.Abs(deltaRank).ToString();
            deltaRankText.gameObject.SetActive(true);
        }
        // rank ponts have gone down from yesterday, use negative and show delta change
        else
        {
            updownRankImage.sprite = negativeRankSprite;
            deltaRankText.text = deltaRank.ToString();
            deltaRankText.gameObject.SetActive(true);
        }

        // check if row is an alternate row to arrive at a color tint
        bool isAlternateRow = (index % 2 != 0);
     
        // default tints of white
        backgroundImage.color = Color.white;

        // color tints for player (no image displayed)
        if (cachedData.IsUser)
        {
            backgroundImage.sprite = null;
            backgroundImage.color = playerBackgroundColor;
        }
        // set to gold background if in first place
        else if (cachedData.Rank == 1 && backgroundGoldSprite != null)
        {
            backgroundImage.sprite = backgroundGoldSprite;
        }
        // set to silver background if in 2nd place
        else if (cachedData.Rank == 2 && backgroundSilverSprite != null)
        {
            backgroundImage.sprite = backgroundSilverSprite;
        }
        // set to bronze background if in 3rd place
        else if (cachedData.Rank == 3 && backgroundBronzeSprite != null)
        {
            backgroundImage.sprite = backgroundBronzeSprite;
        }
        // otherwise set the usual even/odd row default backgrounds
        else
        {
            backgroundImage.sprite = null;
            if (isAlternateRow)
            {
                backgroundImage.color = evenBackgroundColor;
            }
            else
            {
                backgroundImage.color = oddBackgroundColor;
            }
        }

        // update character image if possible
        if (!string.IsNullOrEmpty(cachedData.CharacterIdentifier))
        {
            string path = "GUI/Characters/Small/" + cachedData.CharacterIdentifier;
            Sprite sprite = Resources.Load<Sprite>(path);
            
            if (sprite != null)
            {
                characterImage.sprite = sprite;
            }
        }

        // update ride image if possible
        if (!string.IsNullOrEmpty(cachedData.RideIdentifier))
        {
            string path = "GUI/Rides/Small/" + cachedData.RideIdentifier;
            Sprite sprite = Resources.Load<Sprite>(path);
            
            if (sprite != null)
            {
                rideImage.sprite = sprite;
            }
        }
    }
}
