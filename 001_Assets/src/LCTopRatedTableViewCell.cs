/*
 * Shows one published level from the top rated list, with its code minus the UCL_ prefix and its
 * rating, and passes the level's code to LCTopRatedTableViewHandler when Play is pressed.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class LCTopRatedTableViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Text textLevelName;

    [SerializeField] private Text textRatingsValue;
    [SerializeField] private Image imageRatingsIcon;
    [SerializeField] private Sprite iconLike;
    [SerializeField] private Sprite iconDislike;

    private LevelCreatorCellData cachedData;
    private LCTopRatedTableViewHandler owner;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public void SetData(LCTopRatedTableViewHandler owner, LevelCreatorCellData data)
    {
        cachedData = data;
        this.owner = owner;

        // code must be at least four characters long or Substring throws; a rating of zero or more
        // shows the like icon, a negative one the dislike icon.
        textLevelName.text = data.code.Substring(4);
        textRatingsValue.text = data.rating.ToString();
        if(data.rating >= 0)
        {
            imageRatingsIcon.sprite = iconLike;
        }
        else
        {
            imageRatingsIcon.sprite = iconDislike;
        }
    }

    #region Button Hooks
    public void OnPlayButtonClicked()
    {
        owner.OnPlayTrackClicked(cachedData.code);
    }
    #endregion
}
