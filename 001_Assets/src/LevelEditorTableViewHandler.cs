using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

/// <summary>
/// The level editor's list of pieces (the scroll list beside the track): one cell per piece of
/// "Track Data/Pieces" that is available in the editor. A tap on an unlocked piece's cell makes it
/// the active cell, whose piece a tap on the track then places (LevelEditorInput); a second tap on
/// the active cell clears it.
/// </summary>
public class LevelEditorTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    public class PieceCellData
    {
        public Piece pieceRef;
        public bool isUnlocked;

        public PieceCellData(Piece pieceRef, bool isUnlocked)
        {
            this.pieceRef = pieceRef;
            this.isUnlocked = isUnlocked;
        }
    }

    [SerializeField] private LevelEditorViewController levelEditorViewController;
    [SerializeField] float cellViewSize = 100;
    [SerializeField] LevelEditorTableViewCell cellPrefab;
    [SerializeField] EnhancedScroller enhancedScroller;

    private List<PieceCellData> cellData = new List<PieceCellData>();

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    private void OnEnable()
    {
        StartCoroutine(ReloadRoutine());
    }

    IEnumerator ReloadRoutine()
    {
        // This is needed because otherwise the scroller breaks
        yield return null;

        if (SingleSceneSingleton<TrackManager>.Exists)
        {
            SingleSceneSingleton<TrackManager>.Instance.LevelEditorTableViewHandler = this;
        }

        enhancedScroller.Delegate = this;
        LoadPieceCells();
        enhancedScroller.ReloadData();
    }

    private void LoadPieceCells()
    {
        cellData = new List<PieceCellData>();

        Piece[] pieces = Resources.LoadAll<Piece>("Track Data/Pieces");
        for (int i = 0; i < pieces.Length; i++)
        {
            if (pieces[i].AvailableInEditor)
            {
                cellData.Add(new PieceCellData(pieces[i], PlayerData.TrackPieces.IsPieceUnlocked(pieces[i].name)));
            }
        }
    }

    #region UI Hooks
    public void OnCellClicked(LevelEditorTableViewCell cell)
    {
        if (cell.cachedPiece == null || !cell.cachedPiece.isUnlocked)
        {
            return;
        }

        if (levelEditorViewController.ActiveCell == cell)
        {
            levelEditorViewController.ActiveCell = null;
        }
        else
        {
            levelEditorViewController.ActiveCell = cell;

            // placing a piece replaces the selection of a placed one
            Piece.Selected = null;
            if (levelEditorViewController.DeleteButton != null)
            {
                levelEditorViewController.DeleteButton.SetActive(false);
            }
        }

        enhancedScroller.RefreshActiveCellViews();
    }

    public bool IsActiveCell(LevelEditorTableViewCell cell)
    {
        return levelEditorViewController.ActiveCell == cell;
    }
    #endregion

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
        var cellView = scroller.GetCellView(cellPrefab) as LevelEditorTableViewCell;
        cellView.SetData(this, cellData[dataIndex]);
        return cellView;
    }
    #endregion
}
