/*
 * Holds the scene references that one level-select layout exposes; LevelSelectViewController fills
 * them and skips any that are left unassigned.
 */
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectViewPanel : MonoBehaviour
{
    /// <summary>
    /// Last ride identifiers whose sprites were loaded into this panel; the controller compares
    /// against them to avoid reloading the same sprite.
    /// </summary>
    public string previouslyRecommendedRideIdentifier;
    public string previousSelectedRideIdentifier;

    public TSRadioButtonGroup buttonGroupScoreSelection;
    public VisualRankingGroup rankingGroup;

    #region Onscreen Labels
    public Image starOneImage;
    public Image starTwoImage;
    public Image starThreeImage;
    public Text textLevelName;
    public Text textLevelScore;
    public Text textLevelTicketCostEnough;
    public Text textLevelTicketCostNotEnough;
    public Text textRequiredLevel;

    public GameObject buttonStart;
    public GameObject buttonStartRed;
    public GameObject buttonStartLockedStars;
    public GameObject buttonStartLockedTickets;
    public GameObject objectDiamondUnlocked;
    public GameObject objectFacebookOverRankingsContainer;
    public GameObject objectRankingsContainer;

    public Image imageSelectedRide;
    public Image imageMyRide;
    public GameObject objectMyRideThumbsUp;
    public GameObject objectMyRideThumbsDown;
    public GameObject objectRecommendedRideAlert;
    #endregion
}
