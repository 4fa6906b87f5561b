using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A piece of the level editor's piece list: its name and icon, a lock when the player has not
/// unlocked it, and a highlight while it is the active cell. OnCellClicked is wired in the prefab.
/// </summary>
public class LevelEditorTableViewCell : EnhancedScrollerCellView
{
    [SerializeField] private Text textPieceName;
    [SerializeField] private Image imagePieceIcon;
    [SerializeField] private GameObject objectLocked;
    [SerializeField] private GameObject objectSelected;

    public LevelEditorTableViewHandler.PieceCellData cachedPiece;
    private LevelEditorTableViewHandler owner;

    public void SetData(LevelEditorTableViewHandler owner, LevelEditorTableViewHandler.PieceCellData data)
    {
        this.owner = owner;
        cachedPiece = data;

        Piece piece = data.pieceRef;
        textPieceName.text = string.IsNullOrEmpty(piece.UIName) ? piece.name : piece.UIName;
        if (piece.Icon != null)
        {
            imagePieceIcon.sprite = piece.Icon;
        }
        objectLocked.SetActive(!data.isUnlocked);

        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        if (owner != null)
        {
            objectSelected.SetActive(owner.IsActiveCell(this));
        }
    }

    #region Button Hooks
    public void OnCellClicked()
    {
        owner.OnCellClicked(this);
    }
    #endregion
}
