/*
 * Builds the level creator's own-levels list from the track JSON files saved under Tracks/ and
 * keeps it at a fixed ten rows. Empty rows are offered as new level slots. Every enable and every
 * delete rebuilds the list through ReloadRoutine. That routine waits a frame, attaches the
 * delegate, rereads the files and reloads the scroller. Navigation requests from cells are
 * forwarded to the LevelCreatorViewController.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LCCreateTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] private LevelCreatorViewController levelCreatorViewController;
    [SerializeField] float cellViewSize = 100;
    [SerializeField] LCCreateTableViewCell cellPrefab;
    [SerializeField] EnhancedScroller enhancedScroller;
    private List<LevelCreatorCellData> cellData = new List<LevelCreatorCellData>();

    private string[] rawFileNames;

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
        StartCoroutine(ReloadRoutine());
    }
    IEnumerator ReloadRoutine()
    {
        // This is needed because otherwise the scroller breaks
        yield return null;

        enhancedScroller.Delegate = this;
        LoadCreateCells();
        enhancedScroller.ReloadData();
    }

    private void LoadCreateCells()
    {
        // The ucl_downloaded file, where the new levels list saves a downloaded track, is kept out
        // of this list.
        rawFileNames = IOUtil.GetFilesIn("Tracks/", ".json", true, new[] { "ucl_downloaded" });

        var existingSharedCells = new List<string>();
        var existingOfflineCells = new List<string>();
        for (int i = 0; i < rawFileNames.Length; i++)
        {
            var rawFileName = rawFileNames[i];
            if (!StringExt.StringUtil.StartsWithFast(rawFileName, "UCL_"))
            {
                existingOfflineCells.Add(rawFileName);
            }
            else
            {
                existingSharedCells.Add(rawFileName);
            }
        }
        // Each group is sorted on its own with string.CompareTo, then published files are placed
        // before unpublished ones.
        existingOfflineCells.Sort((first, second) => first.CompareTo(second));
        existingSharedCells.Sort((first, second) => first.CompareTo(second));

        existingSharedCells.AddRange(existingOfflineCells);
        // Replaced with the ordered names so that index i in names, rawFileNames and the rows all
        // refer to the same file.
        this.rawFileNames = existingSharedCells.ToArray();

        List<string> names = new List<string>(existingSharedCells.Count);
        for(int i = 0; i < existingSharedCells.Count; i++)
        {
            if (!StringExt.StringUtil.StartsWithFast(rawFileNames[i], "UCL_"))
            {
                // Unpublished files get a fixed non-empty code so the cell treats them as existing
                // but not shared.
                names.Add("unpublished");
            }
            else
            {
                names.Add(rawFileNames[i]);
            }
        }


        // The list always has exactly ten rows: files beyond the tenth get no row, and missing
        // rows are padded with a null code and file name, so three files give three level rows and
        // seven new-level rows.
        int buffer = 10;
        cellData = new List<LevelCreatorCellData>(buffer);
        for (int i = 0; i < names.Count && i < buffer; i++)
        {
            cellData.Add(new LevelCreatorCellData(i, names[i], rawFileNames[i], isShared: false, rating: 0, timestampUTC: 0, creatorId: null));
        }
        while(cellData.Count < buffer)
        {
            // Padding rows show NEW, so their index is never displayed.
            cellData.Add(new LevelCreatorCellData(cellData.Count - 1, null, null, isShared: false, rating: 0, timestampUTC: 0, creatorId: null));
        }
    }
    #region IEnhancedScrollerDelegate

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
        var cellView = scroller.GetCellView(cellPrefab) as LCCreateTableViewCell;
        cellView.SetData(this, cellData[dataIndex]);
        return cellView;
    }
    #endregion
    #region UI Hooks
    public void DeleteCell(string rawFileName)
    {
        // The file name is stored without its .json extension, so the extension is added back here
        // before deleting.
        IOUtil.DeleteFileAt(rawFileName + ".json", "Tracks/");
        StartCoroutine(ReloadRoutine());
    }

    public void ContinueToRideSelect(LevelSelectionType type)
    {
        levelCreatorViewController.ContinueToRideSelect(type);
    }
    public void ContinueToWorldSelect()
    {
        levelCreatorViewController.ContinueToWorldSelect();
    }
    #endregion
}
