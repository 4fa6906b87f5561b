/*
 * Fills a scrolling daily challenge leaderboard with scores fetched through
 * DailyChallengeController. When the user's own entry is missing from the fetched list, it also
 * shows that entry in a separate fixed player cell. ReloadData clears the rows, shows the loading
 * overlay and requests scores. The response handler rebuilds the row list, hides the overlay,
 * invokes the caller's callback once and jumps to the user's row when it was found. The scroller
 * reads rows through the IEnhancedScrollerDelegate methods, which all return the same fixed row
 * height.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] float cellViewSize = 100;
    [SerializeField] DailyChallengeTableViewCell playerCell;
    [SerializeField] Text loadingDataText;
    [SerializeField] GameObject blackOverlayObject;

    [SerializeField] DailyChallengeTableViewCell cellPrefab;
    [SerializeField] EnhancedScroller enhancedScroller;
    /// <summary>
    /// Row data indexed by scroller data index; it is rebuilt on each response and read by
    /// GetNumberOfCells and GetCellView.
    /// </summary>
    private List<DailyChallengeCellData> cellData = new List<DailyChallengeCellData>();

    /// <summary>
    /// Set by ReloadData and cleared right after it is invoked, so each reload calls it at most
    /// once; it is not invoked when the response is null.
    /// </summary>
    private Action OnReceivedLeaderboardDataCallback;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }
    private void OnEnable()
    {
        // Enabling only attaches the delegate and shows the loading overlay; rows are fetched and
        // the overlay hidden only after ReloadData is called and its response arrives.
        enhancedScroller.Delegate = this;
        blackOverlayObject.SetActive(true);
        loadingDataText.gameObject.SetActive(true);
    }
    internal void ReloadData(Action OnReceivedLeaderboardDataCallback)
    {
        this.OnReceivedLeaderboardDataCallback = OnReceivedLeaderboardDataCallback;
        cellData.Clear();
        blackOverlayObject.SetActive(true);
        loadingDataText.gameObject.SetActive(true);

        Singleton<DailyChallengeController>.Instance.GetScores(OnReceivedLeaderboardData);
    }
    /// <summary>
    /// Null entries in scores are skipped, so the user's index counts only kept rows: for scores
    /// [A, null, user] the user row gets index 1.
    /// </summary>
    private void OnReceivedLeaderboardData(DailyChallengeScoreRanksResponse leaderboardDataList)
    {
        cellData.Clear();
        bool foundUser = false;
        int userFoundIndex = -1;

        // On a null response the overlay is hidden and the method returns before the scroller
        // reload and the callback, leaving the row list cleared but the scroller not reloaded.
        if (leaderboardDataList == null)
        {
            // Missing data
            blackOverlayObject.SetActive(false);
            loadingDataText.gameObject.SetActive(false);
            return;
        }

        for (int i = 0; i < leaderboardDataList.scores.Count; i++)
        {
            var data = leaderboardDataList.scores[i];
            if (data == null)
            {
                continue;
            }

            var cell = new DailyChallengeCellData(data.Rank,
                                                  data.PreviousRank,
                                                  data.Name,
                                                  data.DistanceScore,
                                                  data.IsUser,
                                                  data.CharacterId,
                                                  data.RideId,
                                                  data.PlayerLevel);
            if (data.IsUser)
            {
                foundUser = true;
                // Read before Add, so this is the index the user row is about to take.
                userFoundIndex = cellData.Count;
            }
            cellData.Add(cell);
        }

        // The fixed player cell is shown only when an own score exists, is marked as the user, and
        // the user did not already appear among the listed rows.
        bool shouldShowUserScore = leaderboardDataList.ownScore != null && !foundUser && leaderboardDataList.ownScore.IsUser;
        if (playerCell != null)
        {
            playerCell.gameObject.SetActive(shouldShowUserScore);
            if (playerCell.gameObject.activeSelf)
            {
                var ownScore = leaderboardDataList.ownScore;
                if (ownScore != null)
                {
                    var cell = new DailyChallengeCellData(ownScore.Rank,
                                                  ownScore.PreviousRank,
                                                  ownScore.Name,
                                                  ownScore.DistanceScore,
                                                  ownScore.IsUser,
                                                  ownScore.CharacterId,
                                                  ownScore.RideId,
                                                  ownScore.PlayerLevel);
                    // Data index -1 marks this cell as outside the scroller's list.
                    playerCell.SetData(-1, cell);
                }
            }
        }

        // Reload the scroller
        enhancedScroller.ReloadData();

        blackOverlayObject.SetActive(false);
        loadingDataText.gameObject.SetActive(false);

        if (OnReceivedLeaderboardDataCallback != null)
        {
            OnReceivedLeaderboardDataCallback();
            OnReceivedLeaderboardDataCallback = null;
        }
        // Runs after ReloadData so the scroller already holds the user's row; offsets of 0.5 with
        // a zero tween time place that row at the middle of the view at once.
        if (foundUser && userFoundIndex != -1)
        {
            // initial jump to the user's position
            enhancedScroller.JumpToDataIndex(userFoundIndex, 0.5f, 0.5f, true, EnhancedScroller.TweenType.linear, 0f, null);
        }
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return cellData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Takes a cell view of the prefab type from the scroller's pool and binds it to the row at
        // dataIndex.
        var cellView = scroller.GetCellView(cellPrefab) as DailyChallengeTableViewCell;
        cellView.SetData(dataIndex, cellData[dataIndex]);
        return cellView;
    }
}

/// <summary>
/// Plain holder for one leaderboard row; Score is filled from the entry's DistanceScore.
/// </summary>
public class DailyChallengeCellData
{
    public int Rank;
    public int PreviousRank;
    public string Name;
    public float Score;
    public bool IsUser;
    public string CharacterIdentifier;
    public string RideIdentifier;
    public int PlayerLevel;
    
    public DailyChallengeCellData(int rank, int previousRank, string name, float score, bool isuser, string characterIdentifier, string rideIdentifier, int playerLevel)
    {
        Rank = rank;
        PreviousRank = previousRank;
        Name = name;
        Score = score;
        IsUser = isuser;
        CharacterIdentifier = characterIdentifier;
        RideIdentifier = rideIdentifier;
        PlayerLevel = playerLevel;
    }
}
