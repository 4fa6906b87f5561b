/*
 * ReloadTable is the entry point: it rebuilds the list at once, then either starts ReloadDelayed
 * or, while the object is inactive, sets reloadPending so the next OnEnable runs the whole reload
 * again. The scroller reads the list only through the three delegate methods at the end, which
 * pick the prefab and the size from cellPackIndex. Cells send clicks back through OnCellClicked.
 * UpdateSelectedIcon re-reads the selected identifier and refreshes the visible cells, which then
 * ask IsSelected. The show and out effects each reset the other group's tweens before playing
 * their own.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using EnhancedUI.EnhancedScroller;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Feeds the selection screen's scroller with the entries of its current tab: the available
/// characters or rides followed by one entry per active pack of that kind, or on the pack tab one
/// entry per active pack. Pack entries carry the pack id in cellPackIndex (plain entries -1), so
/// SelectionViewController.DidSelect opens the pack view for them. One frame after a reload the
/// scroller is filled, and one frame later the selected entry is reported and scrolled to, or the
/// first pack is opened for a player who is due to see it.
/// </summary>
public sealed class SelectableTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] private SelectionViewController selectionViewController;
    [SerializeField] private SelectableTableViewCell cellPrefab;
    [SerializeField] private SelectableTableViewCell packCellPrefab;
    [SerializeField] private EnhancedScroller enhancedScroller;
    [SerializeField] private float cellViewSize = 100f;
    [SerializeField] private float cellPackViewSize = 100f;

    [Header("Effects")]
    [SerializeField] private List<TSEffectsGroup> showEffects = new List<TSEffectsGroup>();
    [SerializeField] private List<TSEffectsGroup> outEffects = new List<TSEffectsGroup>();

    /// <summary>
    /// Replaced by a new list on each ReloadTable; an entry's index here is its data index in the
    /// scroller.
    /// </summary>
    private List<DataSelectable> selectables = new List<DataSelectable>();
    /// <summary>
    /// Identifier of the main selected skin, read on reload and in UpdateSelectedIcon, and compared
    /// by IsSelected.
    /// </summary>
    private string playerSelectedCell;
    /// <summary>
    /// The running ReloadDelayed, or null; kept so that a new reload can stop the previous one
    /// before it runs its later steps.
    /// </summary>
    private Coroutine reloadRoutine;
    /// <summary>
    /// Set when ReloadTable runs while the object is inactive, because Unity cannot start a
    /// coroutine on an inactive object; OnEnable then repeats the reload.
    /// </summary>
    private bool reloadPending;

    private PlayerData PlayerData { get { return GameController.PlayerData; } }
    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }

    private SelectionViewController.SelectionType SelectionType
    {
        // Falls back to None when no controller is assigned, and with None ReloadTable matches no
        // case and leaves the list empty.
        get { return selectionViewController != null ? selectionViewController.selectionType : SelectionViewController.SelectionType.None; }
    }

    private void OnEnable()
    {
        if (reloadPending)
        {
            ReloadTable();
        }
    }

    public void ReloadTable()
    {
        selectables = new List<DataSelectable>();
        List<DataIAPPackModel.PackType> packTypes = null;

        switch (SelectionType)
        {
            case SelectionViewController.SelectionType.Character:
                for (int i = 0; i < DataSheet.Characters.AvailableCharacters.Count; i++)
                {
                    DataCharacter character = DataSheet.Characters.AvailableCharacters[i];
                    // Marks the data sheet's own entry as plain; the entry object itself is added
                    // to the list.
                    character.cellPackIndex = -1;
                    selectables.Add(character);
                }
                // CharacterRide packs appear on both the character tab and the ride tab.
                packTypes = new List<DataIAPPackModel.PackType> { DataIAPPackModel.PackType.Character, DataIAPPackModel.PackType.CharacterRide };
                break;

            case SelectionViewController.SelectionType.Ride:
                for (int i = 0; i < DataSheet.Rides.AvailableRides.Count; i++)
                {
                    DataRide ride = DataSheet.Rides.AvailableRides[i];
                    ride.cellPackIndex = -1;
                    selectables.Add(ride);
                }
                packTypes = new List<DataIAPPackModel.PackType> { DataIAPPackModel.PackType.Ride, DataIAPPackModel.PackType.CharacterRide };
                break;

            case SelectionViewController.SelectionType.IAPPack:
                List<int> allPackIds = DataSheet.IAPPacks.GetAllActivePacksIds();
                for (int i = 0; i < allPackIds.Count; i++)
                {
                    selectables.Add(new DataSelectable(allPackIds[i]));
                }
                break;
        }

        // Pack entries come after all plain entries, so plain entries keep indices 0 to n-1.
        if (packTypes != null)
        {
            List<int> packIds = DataSheet.IAPPacks.GetActivePacksIdsForTypes(packTypes);
            for (int i = 0; i < packIds.Count; i++)
            {
                // Pack entries take the tab's type; cellPackIndex, not the type, tells them apart
                // from plain entries.
                if (SelectionType == SelectionViewController.SelectionType.Character)
                {
                    selectables.Add(new DataCharacter(packIds[i]));
                }
                else
                {
                    selectables.Add(new DataRide(packIds[i]));
                }
            }
        }

        // Read before the scroller is filled, so the cells built by GetCellView already show the
        // right selection.
        playerSelectedCell = selectionViewController != null ? selectionViewController.GetMainSelectedSkinIdentifier() : null;

        if (reloadRoutine != null)
        {
            StopCoroutine(reloadRoutine);
        }
        // activeInHierarchy, not activeSelf, because an inactive parent also blocks coroutines.
        reloadPending = !gameObject.activeInHierarchy;
        if (!reloadPending)
        {
            reloadRoutine = StartCoroutine(ReloadDelayed());
        }
    }

    private IEnumerator ReloadDelayed()
    {
        yield return null;

        // The delegate is set on every reload, just before ReloadData reads the list through the
        // delegate methods below.
        enhancedScroller.Delegate = this;
        enhancedScroller.ReloadData();

        yield return null;
        reloadRoutine = null;

        if (SelectionType == SelectionViewController.SelectionType.IAPPack)
        {
            if (selectables.Count > 0)
            {
                // On the pack tab the first pack is only scrolled to; nothing is reported as
                // selected.
                JumpToCell(selectables[0].identifier, true);
            }
            yield break;
        }

        // Uses the identifier captured at reload; this entry is reported to the controller even
        // when a pack is opened below.
        DataSelectable selected = selectionViewController.GetDataSelectable(playerSelectedCell);
        selectionViewController.DidSelect(selected);

        // Only for players who have never bought an IAP, and only when the pack data says a pack
        // is due.
        if (!PlayerData.purchasedAnyIAP && PlayerData.Packs.ShouldShowPackAutomatically())
        {
            for (int i = 0; i < selectables.Count; i++)
            {
                if (selectables[i].cellPackIndex != -1)
                {
                    // The first pack entry in list order, which follows all plain entries.
                    JumpToCell(selectables[i].identifier, true);
                    OnCellClicked(selectables[i]);
                    PlayerData.Packs.ResetPackCountdown();
                    yield break;
                }
            }
        }

        // An identifier that is not in the list, including null, lands on index 0.
        JumpToCell(playerSelectedCell, true);
    }

    public void UpdateSelectedIcon()
    {
        if (selectionViewController != null)
        {
            playerSelectedCell = selectionViewController.GetMainSelectedSkinIdentifier();
        }
        enhancedScroller.RefreshActiveCellViews();
    }

    public bool IsSelected(string identifier)
    {
        return playerSelectedCell == identifier;
    }

    public void OnCellClicked(DataSelectable selectable)
    {
        if (selectable == null)
        {
            return;
        }
        // Clicks scroll there with a 0.5 s tween; the jumps made during a reload are instant.
        JumpToCell(selectable.identifier, false);
        selectionViewController.DidSelect(selectable);
    }

    public void SetScrolling(bool enabled)
    {
        // Falls back to a ScrollRect on the scroller's own object when the scroller holds none.
        ScrollRect scrollRect = enhancedScroller.ScrollRect != null ? enhancedScroller.ScrollRect : enhancedScroller.GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            scrollRect.enabled = enabled;
        }
        enhancedScroller.enabled = enabled;
    }

    public void PlayShowEffect()
    {
        // Out tweens are reset before the show effects play; PlayOutEffect mirrors this.
        for (int i = 0; i < outEffects.Count; i++)
        {
            outEffects[i].ResetTweensManual();
        }
        for (int i = 0; i < showEffects.Count; i++)
        {
            showEffects[i].Play(true);
        }
    }

    public void PlayOutEffect()
    {
        for (int i = 0; i < showEffects.Count; i++)
        {
            showEffects[i].ResetTweensManual();
        }
        for (int i = 0; i < outEffects.Count; i++)
        {
            outEffects[i].Play(true);
        }
    }

    private int GetCellIndexByIdentifier(string identifier)
    {
        for (int i = 0; i < selectables.Count; i++)
        {
            // The identifier is converted to ObscuredString before the comparison.
            if (selectables[i].identifier == (ObscuredString)identifier)
            {
                return i;
            }
        }
        // An unknown identifier falls back to index 0, the first entry.
        return 0;
    }

    private void JumpToCell(string identifier, bool instant)
    {
        int index = GetCellIndexByIdentifier(identifier);
        // Offsets 0.5 and 0.5 put the cell's centre at the scroller's centre; a tween time of 0
        // jumps at once, 0.5 scrolls linearly over half a second.
        enhancedScroller.JumpToDataIndex(index, 0.5f, 0.5f, true, EnhancedScroller.TweenType.linear, instant ? 0f : 0.5f);
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return selectables.Count;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Plain entries use cellViewSize and pack entries use cellPackViewSize.
        return selectables[dataIndex].cellPackIndex == -1 ? cellViewSize : cellPackViewSize;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        DataSelectable selectable = selectables[dataIndex];
        // The same cellPackIndex test chooses the prefab, keeping the view consistent with the
        // size returned above.
        SelectableTableViewCell prefab = selectable.cellPackIndex == -1 ? cellPrefab : packCellPrefab;
        SelectableTableViewCell cellView = scroller.GetCellView(prefab) as SelectableTableViewCell;
        cellView.SetData(this, selectable, IsSelected(selectable.identifier));
        return cellView;
    }
}
