/*
 * Acts as the EnhancedScroller delegate for the daily challenge reward list. OnEnable registers
 * it, and ReloadData builds the row data from the data sheet's reward entries for the current
 * league. The scroller then calls back for the row count, a fixed row height and each row view.
 * ReloadData must run after the delegate is set, because it ends by asking the scroller to reload.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengeRewardTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    private ParsedDataSheet DataSheet => GameController.DataSheet;

    [SerializeField] DailyChallengeRewardTableViewCell cellPrefab;
    [SerializeField] EnhancedScroller enhancedScroller;
    [SerializeField] float cellViewSize = 100f;
    [Tooltip("Number of cells shown, '-1' means that it will try to load all the data that is present in the list.")]
    [SerializeField] int numberOfCells = -1;

    List<DailyChallengeRewardCellData> cellData = new List<DailyChallengeRewardCellData>();

    void OnEnable()
    {
        enhancedScroller.Delegate = this;
    }

    public void ReloadData()
    {
        cellData.Clear();

        // Once -1 is resolved, the count is stored in the field itself, so later reloads reuse it
        // rather than rereading the collection size.
        if (numberOfCells == -1)
        {
            numberOfCells = DataSheet.DailyChallengeRewards.collection.Count;
        }

        // The first three entries that match the current league are skipped and never become rows.
        // For example, with five matching entries only the fourth and fifth are listed. Null
        // entries and entries from other leagues don't use up the skip count.
        int skipIndex = 3;

        for (int i = 0; i < numberOfCells; i++)
        {
            DataDailyChallengeReward level = DataSheet.DailyChallengeRewards.collection[i];
            if (level == null)
                continue;
            if (level.league != Singleton<DailyChallengeController>.Instance.GetCurrentLeagueString())
                continue;

            if (skipIndex > 0)
            {
                skipIndex--;
            }
            else
            {
                DailyChallengeRewardCellData dailyChallengeRewardCellData = new DailyChallengeRewardCellData()
                {
                    MinimumRank = level.minimumRank,
                    MaximumRank = level.maximumRank,
                    DiamondAmount = level.rewardData.diamondAmount,
                    GoldAmount = level.rewardData.goldAmount,
                    XPAmount = level.rewardData.xpAmount,
                    Other = level.rewardData.otherPrizes,
                };

                cellData.Add(dailyChallengeRewardCellData);
            }
        }

        enhancedScroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return cellData.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView(
        EnhancedScroller scroller,
        int dataIndex,
        int cellIndex)
    {
        // The scroller recycles views made from cellPrefab, so SetData has to overwrite whatever
        // an earlier row left behind. dataIndex also decides the even/odd tint.
        DailyChallengeRewardTableViewCell cellView = scroller.GetCellView(cellPrefab) as DailyChallengeRewardTableViewCell;

        cellView.SetData(dataIndex, cellData[dataIndex]);
        return cellView;
    }

}

/// <summary>
/// Plain row data. -1 in the numeric fields and an empty Other mean unset, and the cell hides those
/// slots.
/// </summary>
public class DailyChallengeRewardCellData
{
    public int MinimumRank = -1;
    public int MaximumRank = -1;
    public int DiamondAmount = -1;
    public int GoldAmount = -1;
    public int XPAmount = -1;
    public string Other = string.Empty;
}
