/*
 * Runs the screen shown after testing a created level: it pauses game time and offers share, menu,
 * retry, edit and back actions, all ignored unless the screen is showing. Sharing asks for
 * confirmation, checks connectivity and uploads the track saved in slot 0. When the server returns
 * an id starting with UCL_, it records the share, renames the saved track to that id, grants a
 * configured reward and returns to the main menu's level creator; any other result shows a generic
 * error.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using FENRIREX;
using Newtonsoft.Json;
using StringExt;
using Pribelor.Event.WebRequest.Response;

public sealed class TestCompleteViewController : TSViewController
{
    [SerializeField]
    private Text xpValueTextGraphic;

    [SerializeField]
    private GameObject sharingSpinner;

    private bool isShowing;
    private bool isSharingLevel;

    public SocialNetworkWrapper SocialNetwork
    {
        get { return Singleton<SocialNetworkWrapper>.Instance; }
    }

    public ParsedDataSheet DataSheet
    {
        get { return GameController.DataSheet; }
    }

    public PlayerData PlayerData
    {
        get { return GameController.PlayerData; }
    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        // The shown XP comes from the same level_share_reward entry that is granted after a
        // successful share.
        xpValueTextGraphic.text = DataSheet.General.GetById("level_share_reward").rewardData.xpAmount.ToString();

        Time.timeScale = 0.0f;

        isShowing = true;
    }

    public override void ViewWillDisappear(bool animated)
    {
        // Cleared before the base call so the buttons stop responding as soon as the screen starts
        // leaving.
        isShowing = false;

        base.ViewWillDisappear(animated);
    }

    [Exposed("Button Share")]
    public void OnShareButtonClick()
    {
        if(!isShowing)
            return;

        if(isSharingLevel)
            return;

        PopupUtil.Show("share_warning", true, OnShareLevel, OnPopupCancelled);
    }

    private void OnShareLevel()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupUtil.Show("error_nointernet");
            return;
        }

        // Blocks repeat shares and Back until OnLevelShared clears it.
        isSharingLevel = true;

        sharingSpinner.SetActive(true);

        ShareLevel(OnLevelShared);
    }

    private void OnPopupCancelled()
    {
    }

    public void ShareLevel(Action<string> callback)
    {
        int totalPieces = TrackManager.Instance.GetTotalBlocksUsed();
        int maxPieces = (int) GameController.DataSheet.UCLevelBounds.maxPieces;
        string json = TrackManager.Instance.GetSavedTrackData(0);
        // An empty save, or outside the editor a track over the piece limit, is rejected at once
        // with unknown_error, which lacks the UCL_ prefix and so ends in the generic error popup;
        // with a limit of 200, a 250-piece track fails on a device but uploads in the editor.
        if(String.IsNullOrEmpty(json) || (!Application.isEditor && totalPieces > maxPieces))   //Probably the wrong level has been saved inside slot 0, so invalidate it.
        {
            callback("unknown_error");
            return;
        }

        StartCoroutine(ShareLevelRoutine(json, callback));
    }

    IEnumerator ShareLevelRoutine(string json, Action<string> callback)
    {
        UploadLevelRequest reqData = new UploadLevelRequest
        {
            LevelData = json,
            CreatorId = SpilGames.Unity.Spil.Instance.GetSpilUserId(),
            AppVersion = UnityEngine.Application.version
        };
        WebRequest<StringResponse> request = new WebRequest<StringResponse>("ucl/upload", HttpRequestMethod.POST, reqData);
        // Polls once per frame until the request finishes.
        while (!request.IsDone())
        {
            yield return null;
        }
        WebResponse<StringResponse> response = request.GetResponse();
        // An error or missing content passes the error text to the callback instead of the server
        // data.
        if (!String.IsNullOrEmpty(response.Error) || response.content == null)
        {
            callback(response.Error);
        }
        else
        {
            callback(response.content.data);
        }
    }

    private void OnLevelShared(string result)
    {
        isSharingLevel = false;
        sharingSpinner.SetActive(false);

        // Success is recognised only by the UCL_ prefix on the returned id.
        if(result.StartsWithFast("UCL_"))
        {
            SpilEvents.TrackUCLCreateEvent(result, SpilGames.Unity.Spil.Instance.GetSpilUserId());
            PlayerData.didShareAnyLevel = true;

            AchievementUtil.SetAchievementProgress(UphillRushAchievement.UR_DIY, 100);
            // The saved track in slot 0 takes the returned id as its name.
            TrackManager.Instance.RenameTrackFile(0, result);

            DataGeneral personalData = GameController.DataSheet.General.GetById("level_share_reward");
            if(personalData != null && personalData.rewardData != null)
            {
                RewardManager.Instance.Reward(RewardSource.Other, personalData.rewardData, "Level Test Complete", "level_share_reward", OnShareRewardShown);
            }
            else
            {
                // Without reward data the flow goes straight to the main menu, the same step that
                // runs after the reward is shown.
                OnShareRewardShown();
            }
        }
        else
        {
            PopupUtil.Show("error_generic");
        }
    }

    private void OnShareRewardShown()
    {
        // The token is set before the menu scene loads so that the menu opens in level creation.
        PlayerData.navigateToToken = NavigateToType.LevelCreator_Create;

        GameController.Instance.LoadMainMenuScene(false, true);
    }

    [Exposed("Button Menu")]
    public void OnMenuButtonClick()
    {
        if(!isShowing)
            return;

        PlayerData.navigateToToken = NavigateToType.LevelCreator_Create;

        GameController.Instance.LoadMainMenuScene(false, true);
    }

    [Exposed("Button Retry")]
    public void OnRetryButtonClick()
    {
        if(!isShowing)
            return;

        // The checkpoint is cleared before the reset so the reset has no checkpoint to return to.
        LevelManager.Instance.SetCheckPoint(null, default(Vector3), default(Quaternion));

        LevelManager.Instance.ResetGame(true);

        NavigationController.PopViewController(true);
    }

    [Exposed("Button Edit")]
    public void OnEditButtonClick()
    {
        if(!isShowing)
            return;

        NavigationController.PopViewController(true);

        LevelManager.Instance.GoToLevelEditor();
    }

    public override void Back()
    {
        if(!isShowing)
            return;

        // Back is ignored while an upload is in progress, keeping the screen and its spinner in
        // place.
        if(isSharingLevel)
            return;

        NavigationController.PopViewController(true);
    }
}
