/*
 * Downloads a user-created level from an 8-character code and hands it on to ride selection.
 * Submitting a code stores it and starts a request, and a coroutine then shows a short
 * "downloading" popup, sends a GET for "UCL_" plus the code and waits for the reply. A reply
 * without an error is cached, checked against the app version and saved as the downloaded track. A
 * repeat request for the same code reuses the cached reply instead of going back to the network.
 */
using System.Collections;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;
using Pribelor.Event.WebRequest.Response;
using Opencoding.AssetUpgrader;

public sealed class DownloadLevelCreatorViewController : LevelCreatorViewController
{
	[SerializeField] private InputField inputField;

	private Coroutine downloadLevelRoutine;
	
	private string enteredCode;
	private bool isNewCode;
	private UCLDownloadResponse latestContent;

	private PlayerData PlayerData => GameController.PlayerData;
	private ParsedDataSheet DataSheet => GameController.DataSheet;

	public override void ViewDidDisappear(bool animated)
	{
		inputField.text = string.Empty;
		base.ViewDidDisappear(animated);
	}

	/// <summary>
	/// Ignores a code identical to the last one. A new code is stored and marked new even during a
	/// navigation transition, so a later Download_RequestDownloadLevel call still uses it.
	/// </summary>
	public void Download_EnterCodeValueSubmitted(string enteredCode)
	{
		if (this.enteredCode == enteredCode)
		{
			return;
		}

		this.enteredCode = enteredCode;
		isNewCode = true;

		if (NavigationController.IsInTransition)
		{
			return;
		}

		if (enteredCode.Length != 8)
		{
			PopupUtil.Show("levelcreator_invalidkey", true, null);
			return;
		}

		Download_RequestDownloadLevel();
	}

	/// <summary>
	/// The routine field blocks a second request while one is running. The cached reply is reused
	/// only when no new code has been entered and its id equals "UCL_" plus the current code.
	/// </summary>
	public void Download_RequestDownloadLevel()
	{
		if (NavigationController.IsInTransition)
		{
			return;
		}
		
		if (downloadLevelRoutine != null)
		{
			return;
		}

		if (!isNewCode && latestContent != null && latestContent.uclViewData != null && "UCL_" + enteredCode == latestContent.uclViewData.UclId)
		{
			HandleDownloadSuccessResponse(latestContent);
			return;
		}

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			PopupUtil.Show("error_nointernet", true, null);
			return;
		}
		
		// The cache is cleared before the request starts, so a failed download leaves nothing to
		// reuse and the next attempt goes to the network.
		isNewCode = false;
		latestContent = null;
		
		downloadLevelRoutine = StartCoroutine(Download_RequestDownloadLevelRoutine());
	}

	private IEnumerator Download_RequestDownloadLevelRoutine()
	{
		PopupUtil.Show("levelcreator_downloading", true, null);
		yield return CoroutineUtil.WaitForSecondsRealtime(3f);
		
		PopupUtil.Hide("levelcreator_downloading", true, PopupViewController.PopupActionType.Close);

		string fullCode = "UCL_" + enteredCode;
		WebRequest<UCLDownloadResponse> request = new WebRequest<UCLDownloadResponse>("ucl/download", HttpRequestMethod.GET, new StringRequest
		{
			data = fullCode
		}, false);
		
		// The request is polled once per frame until it completes.
		while (!request.IsDone())
		{
			yield return null;
		}
		
		WebResponse<UCLDownloadResponse> response = request.GetResponse();
		// The server error keys "invalid_key", "key_not_found" and "empty_data" map to their own
		// popups. Any other error shows the generic popup.
		if (!string.IsNullOrEmpty(response.Error))
		{
			if (response.Error == "invalid_key")
			{
				PopupUtil.Show("levelcreator_invalidkey", true, null);
			}
			else if (response.Error == "key_not_found" || response.Error == "empty_data")
			{
				PopupUtil.Show("levelcreator_levelnotfound", true, null);
			}
			else
			{
				PopupUtil.Show("error_generic", true, null);
			}
		}
		else
		{
			latestContent = response.content;
			
			HandleDownloadSuccessResponse(response.content);
		}

		// Clearing the field at the end allows the next request to start.
		downloadLevelRoutine = null;
	}

	/// <summary>
	/// When the app version is older than the track's version, the cache is dropped and the update
	/// popup is shown, and nothing is saved. Replies without view data take their track name from
	/// the entered code.
	/// </summary>
	private void HandleDownloadSuccessResponse(UCLDownloadResponse content)
	{
		if (content.uclViewData != null)
		{
			int versionComparison = VersionComparer.CompareVersions(Application.version, content.uclViewData.AppVersion);
			
			// If the current app version is the same as or higher than the track's app version
			if (versionComparison >= 0)
			{
				PlayerData.selectedLocalTrackName = content.uclViewData.UclId;
				PlayerData.selectedLocalTrackRating = content.uclViewData.RatingScore;
				PlayerData.selectedLocalTrackCreatorId = content.uclViewData.CreatorId;
			}
			else
			{
				latestContent = null;
				PopupUtil.Show("PopupUCLAppUpdate", true, null);
				return;
			}
		}
		else
		{
			PlayerData.selectedLocalTrackName = "UCL_" + enteredCode;
		}
		
		PlayerData.userCreatedSource = NavigateToType.LevelCreator_Download;
		Track.SaveJson("ucl_downloaded", content.data);
		
		SpilEvents.TrackUCLDownloadEvent();

		ContinueToRideSelect(LevelSelectionType.UserCreated);
	}
}
