/*
 * Builds the ride-select list from the available rides plus active Ride and CharacterRide IAP
 * packs and feeds it to an EnhancedScroller. ReloadTable runs on every enable. It marks real rides
 * with cellPackIndex -1, appends pack entries and records the selected skin id. A coroutine then
 * sets the delegate and reloads. A frame later it reports the selected ride to the selection
 * controller and scrolls to either the first pack entry, which it opens, or the selected ride.
 * Cells ask IsSelected, and UpdateSelectedIcon refreshes the visible cells after the selection
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public sealed class RideTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate {

    [SerializeField] private RideTableViewCell cellPrefab;
    [SerializeField] private EnhancedScroller enhancedScroller;
    [SerializeField] private float cellViewSize = 100f;

    [SerializeField] private SelectionViewController rideSelectionViewController;

    /// <summary>
    /// Identifier of the main selected skin; IsSelected compares it by string equality.
    /// </summary>
    private string playerSelectedRideCell;

    private List<DataRide> rides = new List<DataRide> ();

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
        // The list copy is shallow: appending packs leaves the data sheet's list alone, but the
        // cellPackIndex reset writes into the shared DataRide objects.
        rides = new List<DataRide> (GameController.DataSheet.Rides.AvailableRides);
        for (var i = 0; i < rides.Count; i++) {
            rides [i].cellPackIndex = -1;
        }

        var packIds = this.DataSheet.IAPPacks.GetActivePacksIdsForTypes (
            new List<DataIAPPackModel.PackType> {
                DataIAPPackModel.PackType.Ride, DataIAPPackModel.PackType.CharacterRide
            });

        for (var i = 0; i < packIds.Count; i++) {
            // Pack entries come after all rides; cells and the auto-show loop tell them apart
            // because their cellPackIndex is not -1.
            rides.Add (new DataRide (packIds [i]));
        }
        playerSelectedRideCell = this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;

        // refresh the table...
        StartCoroutine (ReloadDelayed ());
    }

    #endregion

    private IEnumerator ReloadDelayed ()
    {
        yield return null;

        enhancedScroller.Delegate = this;
        enhancedScroller.ReloadData ();

        yield return null;

        string id = this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        var ride = DataSheet.Rides.GetRideById (id);
        // The controller learns the current ride first; the auto-show path below may then select a
        // pack over it.
        rideSelectionViewController.DidSelect (ride);

        // Auto-show needs a player who has never bought an IAP, plus either the first-time
        // condition or the Packs countdown. Example: tutorial NONE and starter pack not yet shown
        // opens the first pack entry and sets the flag, so the first-time condition is false next
        // time.
        bool legacyFirstShow = TutorialManager.TutorialState == TutorialState.NONE &&
            !this.PlayerData.didShowStarterPackFirstTime;
        bool shouldShowAutomatically = this.PlayerData.Packs.ShouldShowPackAutomatically ();
        if (!this.PlayerData.purchasedAnyIAP && (legacyFirstShow || shouldShowAutomatically)) {
            bool jumpedToPack = false;
            for (int i = 0; i < rides.Count; ++i) {
                if (rides [i].cellPackIndex != -1) {
                    jumpedToPack = true;
                    // Jumps by identifier; the first entry with that identifier wins, or index 0
                    // if none matches.
                    JumpToCell ((string)rides [i].identifier, true);
                    OnCellClicked (rides [i]);
                    this.PlayerData.didShowStarterPackFirstTime = true;
                    this.PlayerData.Packs.ResetPackCountdown ();
                    break;
                }
            }
            // With no pack entries in the list it falls back to the selected ride.
            if (!jumpedToPack)
                JumpToCell (playerSelectedRideCell, true);
        } else {
            JumpToCell (playerSelectedRideCell, true);
        }
    }

    public void UpdateSelectedIcon ()
    {
        playerSelectedRideCell = this.PlayerData.RideSkinSelections.mainSelectedSkin.identifier;
        // Only visible cells refresh, and each one asks IsSelected through RefreshCellView.
        enhancedScroller.RefreshActiveCellViews ();
    }

    private int GetCellIndexByIdentifier (string identifier)
    {
        var index = 0;
        var ride = default(DataRide);
        for (; index < rides.Count; ++index) {
            if (rides [index].identifier == identifier) {
                ride = rides [index];
                break;
            }
        }
        // An unknown identifier falls back to the first entry.
        if (index == rides.Count) {
            index = 0;
        }
        return index;
    }

    private void JumpToCell (string identifier, bool instant)
    {
        var index = GetCellIndexByIdentifier (identifier);
        var tweenTime = instant ? 0 : 0.5f;
        // Both offsets of 0.5 center the cell; an instant jump has tween time 0.
        enhancedScroller.JumpToDataIndex (index, .5f, .5f, true, EnhancedScroller.TweenType.linear, tweenTime);
    }

    #region EnhancedScroller Handlers

    public int GetNumberOfCells (EnhancedScroller scroller)
    {
        return rides.Count;
    }

    public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
    {
        return cellViewSize;
    }

    public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var ride = rides [dataIndex];
        var cellView = scroller.GetCellView (cellPrefab) as RideTableViewCell;
        // The selected state is computed here and passed in, because SetData does not ask the
        // owner.
        cellView.SetData (this, ride, IsSelected ((string)ride.identifier));

        return cellView;
    }

    #endregion

    public bool IsSelected (string identifier)
    {
        return playerSelectedRideCell == identifier;
    }

    public void OnCellClicked (DataRide ride)
    {
        // Cell clicks and the auto-show path both use this: a 0.5 s scroll, then the selection
        // controller is told.
        JumpToCell ((string)ride.identifier, false);
        rideSelectionViewController.DidSelect (ride);
    }

}
