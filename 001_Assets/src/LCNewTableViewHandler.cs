/*
 * Fetches the first page of newest published levels from the server and lists them in a scroller.
 * When the player picks a level, it downloads that level before handing over to ride selection. A
 * successful list fetch is reused for 120 seconds across enables, while a failed one leaves the
 * old rows and lets the next enable retry. Downloads run one at a time, guarded by
 * isDownloadingTrack. Each saves the level's JSON under ucl_downloaded and writes its id, rating
 * and creator to PlayerData.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using Opencoding.AssetUpgrader;
using UnityEngine;

public class LCNewTableViewHandler : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField] private LevelCreatorViewController levelCreatorViewController;
    [SerializeField] float cellViewSize = 100;
    [SerializeField] LCNewTableViewCell cellPrefab;
    [SerializeField] EnhancedScroller enhancedScroller;
    [SerializeField] TSEffectsGroup noInternetInEffect;
    [SerializeField] TSEffectsGroup noInternetOutEffect;
    [SerializeField] private GameObject loadingSpinner;
    private List<LevelCreatorCellData> cellData = new List<LevelCreatorCellData>();
    private const int C_ServerCooldownInSeconds = 120;
    /// <summary>
    /// Time after which the next enable refetches; it starts at DateTime.MinValue and is set only
    /// on a successful load.
    /// </summary>
    private DateTime serverRetrieveTimeCooldown = DateTime.MinValue;
    private bool isDownloadingTrack = false;

    private PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }
    private ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    #region Init
    void OnEnable()
    {
        isDownloadingTrack = false;
        enhancedScroller.Delegate = this;

        // Fetches when there are no rows, so an empty successful response refetches on every
        // enable, or when the cooldown has passed; a load at time T is reused until T plus 120
        // seconds.
        if(cellData.Count == 0 || serverRetrieveTimeCooldown < DateTime.Now)
        {
            StartCoroutine(LoadNewCellsRoutine());
        }
    }
    private IEnumerator LoadNewCellsRoutine()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            OnLoadNewCellsFailed("no_internet");
            yield break;
        }

        loadingSpinner.SetActive(true);

        // start with 0
        var page = 0;
        var reqData = new ListLevelRequest() { Page = page, ListType = ListLevelRequest.ListRequestType.New, AppVersion = Application.version };
        var request = new WebRequest<UCLViewsResponse>("ucl/list", HttpRequestMethod.POST, reqData);

        // Polls once per frame until the request completes.
        while(!request.IsDone())
        {
            yield return null;
        }

        loadingSpinner.SetActive(false);

        var response = request.GetResponse();
        if(String.IsNullOrEmpty(response.Error))
        {
            OnNewCellsLoaded(response.content);
        }
        else
        {
            OnLoadNewCellsFailed(response.Error);
        }
    }
    private void OnNewCellsLoaded(UCLViewsResponse content)
    {
        serverRetrieveTimeCooldown = DateTime.Now.AddSeconds(C_ServerCooldownInSeconds);
        cellData = new List<LevelCreatorCellData>();

        for (int i = 0; i < content.views.Count; i++)
        {
            var data = content.views[i];
            // Published rows carry the server's UclId as code, which the cell shows without its
            // first four characters, and have no file name.
            var cell = new LevelCreatorCellData(i, data.UclId, null, true, data.RatingScore, data.TimeStampUTC, data.CreatorId);
            cellData.Add(cell);
        }

        enhancedScroller.ReloadData();
    }
    private void OnLoadNewCellsFailed(string error)
    {
        Debug.LogError("Failed to load new cells: " + error);
        
        // Only these three errors show the no internet message; any other error is just logged and
        // the current rows stay.
        if(error == "no_internet" || error == "The request timed out" || error == "timeout")
        {
            StartCoroutine(ShowNoInternetMessage());
        }
    }
    IEnumerator ShowNoInternetMessage()
    {
        noInternetInEffect.gameObject.SetActive(true);
        // this is needed otherwise the effects group breaks
        yield return null;
        noInternetInEffect.Play();
    }
    #endregion
    #region UI Hooks
    public void OnPlayTrackClicked(string code)
    {
        // Fix for NT-10655 - Multiple download bugs.
        if(this.isDownloadingTrack)
        {
            // A second tap while a download is running is ignored.
            return;
        }

        this.isDownloadingTrack = true;
        StartCoroutine(DownloadTrackRoutine(code));
    }
    IEnumerator DownloadTrackRoutine(string code)
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // The flag is cleared on each exit path after it was set, so later taps are accepted
            // again.
            this.isDownloadingTrack = false;
            PopupUtil.Show("error_nointernet");
            yield break;
        }
        // this is needed yield cycle in order to be able hide the popup at the end
        yield return 0;

        loadingSpinner.SetActive(true);
        PopupUtil.Show("levelcreator_downloading");

        var reqData = new StringRequest() { data = code };
        var request = new WebRequest<UCLDownloadResponse>("ucl/download", HttpRequestMethod.GET, reqData);

        while(!request.IsDone())
        {
            yield return null;
        }

        this.isDownloadingTrack = false;

        loadingSpinner.SetActive(false);
        PopupUtil.Hide("levelcreator_downloading", true, PopupViewController.PopupActionType.Close);

        var response = request.GetResponse();
        if(String.IsNullOrEmpty(response.Error))
        {
            if (response.content.uclViewData != null)
            {
                // The track is used only when CompareVersions of the app version against the
                // version stored with the track is zero or more; otherwise the update popup is
                // shown and nothing is saved or selected.
                var comp = VersionComparer.CompareVersions(Application.version, response.content.uclViewData.AppVersion);

                if (comp >= 0)
                {
                    PlayerData.selectedLocalTrackName = response.content.uclViewData.UclId;
                    PlayerData.selectedLocalTrackRating = response.content.uclViewData.RatingScore;
                    PlayerData.selectedLocalTrackCreatorId = response.content.uclViewData.CreatorId;
                }
                else
                {
                    PopupUtil.Show("PopupUCLAppUpdate");
                    yield break;
                }
            }
            else
            {
                // Fallback if we don't have metadata for some reason: just don't display any ratings
                PlayerData.selectedLocalTrackName = code;
            }

            // Rating and creator keep their earlier values when metadata was missing.
            // ucl_downloaded is the file name the own-levels list leaves out, so a download never
            // appears there.
            PlayerData.userCreatedSource = NavigateToType.LevelCreator_New;
            Track.SaveJson("ucl_downloaded", response.content.data);
            
            SpilEvents.TrackUCLDownloadEvent();
            
            levelCreatorViewController.ContinueToRideSelect(LevelSelectionType.UserCreated);
        }
        else
        {
            // Any server error shows the generic popup and stays on this list.
            PopupUtil.Show("error_generic");
        }
    }
    #endregion
    #region View Controller
    public void OnViewWillDisappear()
    {
        // The out effect is played only when its object is active in the hierarchy.
        if(noInternetOutEffect.gameObject.activeInHierarchy)
        {
            noInternetOutEffect.Play();
        }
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
        var cellView = scroller.GetCellView(cellPrefab) as LCNewTableViewCell;
        cellView.SetData(this, cellData[dataIndex]);
        return cellView;
    }
    #endregion
}
