/*
 * Tracks, for each ad type (reward video, interstitial, more apps), when the SDK last answered and
 * when it last reported the ad as ready. It requests and plays ads through the Spil SDK and
 * reports outcomes through one stored request callback and one stored show callback per type.
 * Initialize subscribes to the SDK's available, not-available, started and finished events, and
 * those handlers update the timestamps and fire and clear the callbacks. RequestAvailable and Show
 * are the entry points, and both initialize on demand if Start has not run yet. While an ad is
 * open, SetGameState freezes Time.timeScale and mutes AudioListener, and it restores both when the
 * ad finishes.
 */
using SpilGames.Unity;
using SpilGames.Unity.Base.SDK;
using System;
using UnityEngine;

public sealed class SpilAds : Singleton<SpilAds> {
	public const float C_ADS_INPUTBLOCK_COOLDOWN_TIME = 5f;
	public SpilAds() { }

	/// <summary>
	/// True while SetGameState has frozen time and muted audio; SetGameState reads it to ignore
	/// repeated calls for the same state.
	/// </summary>
	public bool GamePausedByAds { get; private set; }

	private DateTime CurrentTime {
		get { return DateTime.Now; }
	}

	public static bool LOG = false;

	/// <summary>
	/// The latest-check stamps record when the SDK last answered for a type. The available stamps
	/// record when it last said the ad was ready, and they are reset to the default DateTime to
	/// mean not available.
	/// </summary>
	DateTime videoLatestCheckTimestamp = new DateTime();
	DateTime interstitialLatestCheckTimestamp = new DateTime();
	DateTime moreAppsLatestCheckTimestamp = new DateTime();
	DateTime videoAvailableTimestamp = new DateTime();
	DateTime interstitialAvailableTimestamp = new DateTime();
	DateTime moreAppsAvailableTimeStamp = new DateTime();
	/// <summary>
	/// Length of the window after a stamp during which the stamp still counts; availability checks
	/// and DidRequestAd both compare the current time against the stamp plus this many seconds.
	/// </summary>
	const float invalidateAvailableTimeInSeconds = 0f;

	private bool isInitialized = false;
	private bool isShowingAd = false;

	private Action<bool> requestVideoCallback;
	private Action<bool> requestImageCallback;
	private Action<bool> requestMoreAppsCallback;

	private Action<bool> showVideoCallback;
	private Action<bool> showImageCallback;
	private Action<bool> showMoreAppsCallback;

	/// <summary>
	/// Time scale to restore after an ad; it stays at -1 until Initialize copies the current
	/// Time.timeScale.
	/// </summary>
	private float adCachedTimeScale = -1f;

	void Start() {
		if(!isInitialized) {
			Initialize();
		}
	}

	/// <summary>
	/// Routes to the per-type check; any type outside the three returns false.
	/// </summary>
	private bool IsAdAvailable(enumAdType adType, bool refreshIfNotAvailable) {
		switch(adType) {
			case enumAdType.RewardVideo: return IsVideoAdAvailable(refreshIfNotAvailable);
			case enumAdType.Interstitial: return IsInterstitialAdAvailable(refreshIfNotAvailable);
			case enumAdType.MoreApps: return IsMoreAppsAdAvailable(refreshIfNotAvailable);
		}
		return false;
	}

	/// <summary>
	/// Answers whether an SDK reply for this type is recent enough to reuse instead of asking
	/// again; a type outside the three gets the default DateTime.
	/// </summary>
	private bool DidRequestAd(enumAdType adType) {
		DateTime checkedTime;
		switch(adType) {
			case enumAdType.RewardVideo: checkedTime = videoLatestCheckTimestamp; break;
			case enumAdType.Interstitial: checkedTime = interstitialLatestCheckTimestamp; break;
			case enumAdType.MoreApps: checkedTime = moreAppsLatestCheckTimestamp; break;
			default: checkedTime = new DateTime(); break;
		}
		return CurrentTime < checkedTime.AddSeconds(invalidateAvailableTimeInSeconds);
	}

	/// <summary>
	/// On a hit, the availability stamp is moved to now so that repeated checks extend the window;
	/// on a miss with refreshIfNotAvailable set, a request with no callback is started.
	/// </summary>
	public bool IsVideoAdAvailable(bool refreshIfNotAvailable) {
		bool available = CurrentTime < videoAvailableTimestamp.AddSeconds(invalidateAvailableTimeInSeconds);
		if(LOG)
			Debug.Log("IsVideoAdAvailable = " + available);
		if(available) {
			videoAvailableTimestamp = DateTime.Now;
		} else if(refreshIfNotAvailable) {
			RequestAvailable(enumAdType.RewardVideo, null);
		}
		return available;
	}
	public bool IsInterstitialAdAvailable(bool refreshIfNotAvailable) {
		bool available = CurrentTime < interstitialAvailableTimestamp.AddSeconds(invalidateAvailableTimeInSeconds);
		if(available) {
			interstitialAvailableTimestamp = DateTime.Now;
		} else if(refreshIfNotAvailable) {
			RequestAvailable(enumAdType.Interstitial, null);
		}
		return available;
	}
	public bool IsMoreAppsAdAvailable(bool refreshIfNotAvailable) {
		bool available = CurrentTime < moreAppsAvailableTimeStamp.AddSeconds(invalidateAvailableTimeInSeconds);
		if(available) {
			moreAppsAvailableTimeStamp = DateTime.Now;
		} else if(refreshIfNotAvailable) {
			RequestAvailable(enumAdType.MoreApps, null);
		}
		return available;
	}

	/// <summary>
	/// Resumes the game if ads paused it. If an ad is also marked as showing, it forgets all cached
	/// availability, reports failure to every pending show callback and then clears them.
	/// </summary>
	void CheckAdTimeoutRoutine() {
		bool wasPausedByAds = GamePausedByAds;
		if(GamePausedByAds) {
			SetGameState(true);
		}

		if(isShowingAd && wasPausedByAds) {
			isShowingAd = false;

			videoAvailableTimestamp = new DateTime();
			interstitialAvailableTimestamp = new DateTime();
			moreAppsAvailableTimeStamp = new DateTime();		
			
			videoLatestCheckTimestamp = new DateTime();
			interstitialLatestCheckTimestamp = new DateTime();
			moreAppsLatestCheckTimestamp = new DateTime();

			if(showVideoCallback != null)
				showVideoCallback(false);

			if(showImageCallback != null)
				showImageCallback(false);

			if(showMoreAppsCallback != null)
				showMoreAppsCallback(false);

			showVideoCallback = null;
			showImageCallback = null;
			showMoreAppsCallback = null;
		}
	}

	#region External functions
	#region Ad subscription
	/// <summary>
	/// Subscribes to the SDK ad events and resets all stamps, so SDK results reach SetAdState.
	/// isInitialized keeps Start and the entry points from subscribing a second time.
	/// </summary>
	private void Initialize() {
		Spil.Instance.OnAdAvailable += OnAdAvailable;
		Spil.Instance.OnAdNotAvailable += OnAdNotAvailable;
		Spil.Instance.OnAdStarted += OnAdOpened;
		Spil.Instance.OnAdFinished += OnAdFinished;

		videoAvailableTimestamp = new DateTime();
		interstitialAvailableTimestamp = new DateTime();
		moreAppsAvailableTimeStamp = new DateTime();

		videoLatestCheckTimestamp = new DateTime();
		interstitialLatestCheckTimestamp = new DateTime();
		moreAppsLatestCheckTimestamp = new DateTime();

		adCachedTimeScale = Time.timeScale;

		isInitialized = true;
	}

	/// <summary>
	/// Removes exactly the handlers Initialize added.
	/// </summary>
	public override void OnDestroy() {
		Spil.Instance.OnAdAvailable -= OnAdAvailable;
		Spil.Instance.OnAdNotAvailable -= OnAdNotAvailable;
		Spil.Instance.OnAdStarted -= OnAdOpened;
		Spil.Instance.OnAdFinished -= OnAdFinished;
	}

	private void OnAdAvailable(enumAdType adType) {
		if(LOG)
			Debug.Log("OnAdAvailable: " + adType);
		SetAdState(adType, true);
	}

	private void OnAdNotAvailable(enumAdType adType) {
		if(LOG)
			Debug.Log("OnAdNotAvailable: " + adType);
		SetAdState(adType, false);
	}

	private void SetAdState(enumAdType adType, bool available) {
		if(LOG)
			Debug.Log("SetAdState" + adType + ", " + available);
		switch(adType) {
			case enumAdType.RewardVideo:
				videoLatestCheckTimestamp = CurrentTime;
				// Either outcome counts as a fresh check for DidRequestAd, but only a positive one
				// keeps an availability stamp.
				videoAvailableTimestamp = available ? CurrentTime : new DateTime();
				if(requestVideoCallback != null) {
					requestVideoCallback(available);
					// The video callback stays registered after a not-available reply, so a later
					// available event calls it again; the interstitial and more-apps callbacks are
					// cleared after one call whatever the result.
					if(available) {
						requestVideoCallback = null;
					}
				}
				break;
			case enumAdType.Interstitial:
				interstitialLatestCheckTimestamp = CurrentTime;
				interstitialAvailableTimestamp = available ? CurrentTime : new DateTime();
				if(requestImageCallback != null) {
					requestImageCallback(available);
					requestImageCallback = null;
				}
				break;
			case enumAdType.MoreApps:
				moreAppsLatestCheckTimestamp = CurrentTime;
				moreAppsAvailableTimeStamp = available ? CurrentTime : new DateTime();
				if(requestMoreAppsCallback != null) {
					requestMoreAppsCallback(available);
					requestMoreAppsCallback = null;
				}
				break;
		}
	}

	private void OnAdOpened() {
		if(LOG)
			Debug.Log("OnAdOpened");
		isShowingAd = true;

		// Pausing here rather than in Show ties the pause to the SDK actually opening the ad.
		SetGameState(false);
	}

	private void OnAdFinished(SpilAdFinishedResponse response) {
		SetGameState(true);

		string reward = (response.reward == null) ? "empty" : response.reward.reward.ToString();
		isShowingAd = false;

		if(LOG)
			Debug.Log("OnAdFinished, type = " + response.type + ", reason = " + response.reason + ", reward = " + reward);

		// Only a finish reason of "close" counts as success for the show callback; any other
		// reason passes false.
		bool showCallbackResults = (response.reason == "close");
		switch(response.GetTypeAsEnum()) {
			case enumAdType.RewardVideo:
				// Clearing the check stamp makes the next RequestAvailable go back to the SDK
				// instead of reusing the old answer.
				videoLatestCheckTimestamp = new DateTime();
				if(showVideoCallback != null)
					showVideoCallback(showCallbackResults);
				showVideoCallback = null;
				videoAvailableTimestamp = CurrentTime;
				break;
			case enumAdType.Interstitial:
				interstitialLatestCheckTimestamp = new DateTime();
				if(!showCallbackResults) { // If the user doesnt see the entire ad then flag it as unavailable
					IsInterstitialAdAvailable(true);
				}
				if(showImageCallback != null)
					showImageCallback(showCallbackResults);
				showImageCallback = null;
				interstitialAvailableTimestamp = CurrentTime;
				break;
			case enumAdType.MoreApps:
				moreAppsLatestCheckTimestamp = new DateTime();
				if(!showCallbackResults) { // If the user doesnt see the entire ad then flag it as unavailable
					IsMoreAppsAdAvailable(true);
				}
				if(showMoreAppsCallback != null)
					showMoreAppsCallback(showCallbackResults);
				showMoreAppsCallback = null;
				moreAppsAvailableTimeStamp = CurrentTime;
				break;
			default:
				Debug.LogWarning("Unknown ad type finished");
				break;
		}
	}
	#endregion Ad subscription

	public static void RequestAvailable(enumAdType adType, Action<bool> callback) {
		Instance.RequestAvailableInternal(adType, callback);
	}
	public void RequestAvailableInternal(enumAdType adType, Action<bool> callback) {
		if(!isInitialized) {
			Initialize();
		}
		if(LOG)
			Debug.Log("RequestAvailableInternal " + adType);

		// A recent SDK answer is reused: the callback gets the cached availability at once, and no
		// new request is made.
		if(DidRequestAd(adType)) {
			bool available = IsAdAvailable(adType, false);
			if(LOG)
				Debug.Log("RequestAvailableInternal: Ad was already requested! available = " + available);
			if(callback != null) {
				callback(available);
			}
			return;
		}

		// When offline, the request fails immediately and the stored callbacks are left untouched.
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			if(callback != null) {
				callback(false);
			}
			return;
		}

		// Each type keeps one pending request callback, so a new request replaces an earlier one,
		// and the earlier one is never called.
		switch(adType) {
			case enumAdType.RewardVideo:
				isShowingAd = false;
				requestVideoCallback = null;
				requestVideoCallback = callback;
				break;
			case enumAdType.Interstitial:
				requestImageCallback = null;
				requestImageCallback = callback;
				break;
			case enumAdType.MoreApps:
				requestMoreAppsCallback = null;
				requestMoreAppsCallback = callback;
				break;
		}

		switch(adType) {
			case enumAdType.RewardVideo:
				// The availability stamp is cleared before the SDK is asked, so the type reads as
				// not available until OnAdAvailable arrives.
				videoAvailableTimestamp = new DateTime();
				Spil.Instance.RequestRewardVideo();				
				break;
			case enumAdType.Interstitial:
				interstitialAvailableTimestamp = new DateTime();
				break;
			case enumAdType.MoreApps:
				moreAppsAvailableTimeStamp = new DateTime();
				Spil.Instance.RequestMoreApps();
				break;
		}
	}

	/// <summary>
	/// Simulates an SDK reply: after a two-second real-time wait, it raises OnAdAvailable for the
	/// given type as if an ad had loaded.
	/// </summary>
	System.Collections.IEnumerator EditorRequestAvailableRoutine(enumAdType adType) {
		yield return CoroutineUtil.WaitForSecondsRealtime(2);
		OnAdAvailable(adType);
	}

	public static void Show(enumAdType adType, Action<bool> callback) {
		Instance.ShowInternal(adType, callback);
	}
	private void ShowInternal(enumAdType adType, Action<bool> callback) {
		if(!isInitialized) {
			Initialize();
		}
		// Only one ad may be on screen at a time; a second Show fails at once through its
		// callback.
		if(isShowingAd) {
			Debug.LogError("Unable to show Ad, already showing an ad!");
			if(callback != null) {
				callback(false);
			}
			return;
		}
		if(adType == enumAdType.Interstitial && !IsInterstitialAdAvailable(true)) {
			Debug.LogError("Unable to show Interstitial Ad, not available!");
			if(callback != null) {
				callback(false);
			}
			return;
		}
		// All show callbacks are cleared before the new one is stored, so OnAdFinished or
		// CheckAdTimeoutRoutine can report only the ad type being shown.
		isShowingAd = true;
		showVideoCallback = null;
		showImageCallback = null;
		showMoreAppsCallback = null;
		switch(adType) {
			case enumAdType.RewardVideo:
				showVideoCallback = callback;
				break;
			case enumAdType.Interstitial:
				showImageCallback = callback;
				break;
			case enumAdType.MoreApps:
				showMoreAppsCallback = callback;
				break;
		}

		switch(adType) {
			case enumAdType.RewardVideo:
				videoAvailableTimestamp = new DateTime();
				Spil.Instance.PlayVideo();				
				break;
			case enumAdType.MoreApps:
				moreAppsAvailableTimeStamp = new DateTime();
				Spil.Instance.PlayMoreApps();
				break;
		}
	}

	/// <summary>
	/// Passing true resumes play and restores audio; passing false pauses play and mutes audio.
	/// </summary>
	public void SetGameState(bool enabled) {
		if(LOG)
			Debug.Log("SetGameState = " + enabled);

		// Repeated calls with the same state return early, so a second pause cannot overwrite the
		// cached time scale.
		if(GamePausedByAds == !enabled) {
			if(LOG)
				Debug.Log("GamePausedByAds was already " + !enabled);
			return;
		}

		GamePausedByAds = !enabled;

		if(enabled) {
			Time.timeScale = adCachedTimeScale;
			AudioListener.volume = 1;
		} else {
			// If time is already stopped, the earlier cached value is kept. For example, if
			// Initialize cached 1 and the game had set the scale to 0 before the ad, resuming
			// restores 1 rather than 0.
			if(Time.timeScale != 0f) {
				adCachedTimeScale = Time.timeScale;
				Time.timeScale = 0f;
			}
			AudioListener.volume = 0;
		}

		if(LOG)
			Debug.Log("Changed timescale to " + Time.timeScale);
	}
	#endregion External functions
}
