/*
 * Shows the active IAP packs from the data sheet in an EnhancedScroller and passes cell clicks to
 * the pack selection controller. Each time the object is enabled, ReloadTable rebuilds the pack
 * list and takes the first pack's id as the pack to jump to. A coroutine then waits a frame, makes
 * this object the scroller delegate and reloads, waits another frame and jumps to that pack. The
 * scroller's callbacks read the same list, so it must stay unchanged between the reload and those
 * callbacks.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public sealed class IAPPackViewHandler : MonoBehaviour, IEnhancedScrollerDelegate {

    [SerializeField] private IAPPackViewCell cellPrefab;
    [SerializeField] private EnhancedScroller enhancedScroller;
    [SerializeField] private float cellViewSize = 100f;

    [SerializeField] private IAPPackSelectionViewController iapPackSelectionViewController;

    /// <summary>
    /// Holds a pack id, not a cell index; GetCellIndexByIdentifier turns it into an index. When the
    /// list comes back empty it keeps its old value.
    /// </summary>
    private int playerSelectedPackCell;

    private List<DataIAPPack> packsData = new List<DataIAPPack> ();

    private PlayerData PlayerData {
        get {
            return GameController.PlayerData;
        }
    }

    private ParsedDataSheet DataSheet {
        get {
            return GameController.DataSheet;
        }
    }

    #region Public APIs

    /// <summary>
    /// Uses the scroller's ScrollRect, or else the ScrollRect on the scroller's own object, and
    /// turns it and the scroller on or off together.
    /// </summary>
    public void SetScrolling (bool enabled)
    {
        var scrollRect = default(ScrollRect);
        if (enhancedScroller.ScrollRect != null)
            scrollRect = enhancedScroller.ScrollRect;
        else
            scrollRect = enhancedScroller.GetComponent<ScrollRect> ();
        scrollRect.enabled = enabled;
        enhancedScroller.enabled = enabled;
    }

    #endregion

    void OnEnable ()
    {
        ReloadTable ();
    }

    #region Unity Methods

    public void ReloadTable ()
    {
        packsData = new List<DataIAPPack> ();
        // Ids for which GetById returns null are skipped, so the list can be shorter than packIds.
        var packIds = this.DataSheet.IAPPacks.GetAllActivePacksIds ();

        for (var i = 0; i < packIds.Count; i++) {
            var pack = this.DataSheet.IAPPacks.GetById (packIds [i]);
            if (pack != null) {
                packsData.Add (pack);
            }
        }

        if (packsData.Count > 0) {
            playerSelectedPackCell = packsData [0].id;
        }

        // refresh the table...
        StartCoroutine (ReloadDelayed ());
    }

    #endregion

    private System.Collections.IEnumerator ReloadDelayed ()
    {
        yield return null;

        enhancedScroller.Delegate = this;
        enhancedScroller.ReloadData ();

        yield return null;

        // The jump waits one frame past ReloadData, after the scroller has rebuilt its cells.
        JumpToCell (playerSelectedPackCell, true);
    }

    private int GetCellIndexByIdentifier (int packId)
    {
        var index = 0;
        for (; index < packsData.Count; ++index) {
            if (packsData [index].id == packId) {
                break;
            }
        }
        // An id that is not found, or an empty list, gives index 0, the first pack.
        if (index == packsData.Count) {
            index = 0;
        }
        return index;
    }

    private void JumpToCell (int packId, bool instant)
    {
        var index = GetCellIndexByIdentifier (packId);
        // An instant jump uses tween time 0; otherwise it takes a 0.5 s linear tween. Both offsets
        // of 0.5 center the cell in the viewport.
        var tweenTime = instant ? 0 : 0.5f;
        enhancedScroller.JumpToDataIndex (index, .5f, .5f, true, EnhancedScroller.TweenType.linear, tweenTime);
    }

    #region EnhancedScroller Handlers

    public int GetNumberOfCells (EnhancedScroller scroller)
    {
        return packsData.Count;
    }

    public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
    {
        // Every pack cell has the same size, whatever its data index.
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var pack = packsData [dataIndex];
        // The scroller may hand back a recycled view, so SetData must overwrite everything the
        // view shows.
        var cellView = scroller.GetCellView (cellPrefab) as IAPPackViewCell;
        cellView.SetData (this, pack);
        return cellView;
    }

    #endregion

    public void OnCellClicked (DataIAPPack pack)
    {
        // A click scrolls to the pack with animation and then tells the selection controller.
        JumpToCell (pack.id, false);
        iapPackSelectionViewController.DidSelectIAPPack (pack);
    }
}
