/*
 * Forwards game analytics events to the Spil SDK through `Spil.Instance`, either straight to its
 * typed tracking calls or as custom events. Level, user-created-level, level-up and ad events are
 * first built as string dictionaries and passed to `SendCustomEvent`, which copies them into the
 * object-valued dictionary the SDK takes. Level names and track details are read at call time from
 * the `GameController` singleton's `PlayerData`. Console output is optional and controlled by the
 * shared static `LogEvents` flag.
 */
using System;
using UnityEngine;
using SpilGames.Unity;
using SpilGames.Unity.Helpers;
using System.Collections.Generic;

public class SpilEvents
{
    /// <summary>
    /// When true, the tracking methods write a line prefixed with "[EVENT]" to the Unity console
    /// through `EventLog`. As an uninitialised static bool it starts false, so nothing is logged
    /// until a caller sets it.
    /// </summary>
    public static bool LogEvents;
    /// <summary>
    /// Resolved through the `GameController` singleton on every access, so callers see whatever
    /// level or track is selected at the moment of the call.
    /// </summary>
    private static PlayerData PlayerData
    {
        get
        {
            return GameController.PlayerData;
        }
    }

    private static GameController GameController
    {
        get
        {
            return Singleton<GameController>.Instance;
        }
    }

    /// <summary>
    /// Multiplayer and UserCreated map to fixed names. Every other mode uses the current
    /// `selectedLevelIndex` and not the mode, so index 4 gives "Level4".
    /// </summary>
    private static string GetEventLevelName(GameMode levelType)
    {
        switch (levelType)
        {
            case GameMode.Multiplayer:
                return "EndlessMode";
            case GameMode.UserCreated:
                return "UserCreated";
            default:
                return string.Format("Level{0}", PlayerData.selectedLevelIndex);
        }
    }

    public static void TrackMilestoneAchievedEvent(string name)
    {
        // Null or empty milestone names are reported as an error and never reach the SDK.
        if (string.IsNullOrEmpty(name))
        {
            Debug.LogError("TrackMilestoneAchievedEvent parameter is null! Not sending null params for milestones");
        }
        else
        {
            if (LogEvents)
            {
                SpilEvents.EventLog(string.Concat("TrackMilestoneAchievedEvent: ", name));
            }
            Spil.Instance.TrackMilestoneAchievedEvent(name);
        }
    }

    public static void TrackMultiplayerFinishedPlay(bool hasWon, float distance = 0f)
    {
        string levelName = "multiplayer play";
        // Only two star values exist here: a win reports "3" and a loss reports "0".
        string stars = (!hasWon ? "0" : "3");
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("level", levelName);
        eventParams.Add("score", distance.ToString());
        eventParams.Add("stars", stars);
        if (SpilEvents.LogEvents)
        {
            // The log text says levelComplete because the multiplayer result is sent under that
            // same event name. Passing false to `SendCustomEvent` stops it from adding a second,
            // generic log line.
            SpilEvents.EventLog(string.Concat(new object[] { "TrackLevelCompleteEvent: ", levelName, ", ", distance, ", ", stars }));
        }
        SpilEvents.SendCustomEvent("levelComplete", eventParams, false);
    }

    public static void TrackMultiplayerFinishedCreate(float distance = 0f)
    {
        string levelName = "multiplayer create";
        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("level", levelName);
        eventParams.Add("score", distance.ToString());
        // A create session always reports three stars, whatever the distance.
        eventParams.Add("stars", "3");
        if (SpilEvents.LogEvents)
        {
            SpilEvents.EventLog(string.Concat(new object[] { "TrackLevelCompleteEvent: ", levelName, ", ", distance, ", ", 3 }));
        }
        SpilEvents.SendCustomEvent("levelComplete", eventParams, false);
    }

    public static void TrackLevelStartEvent(GameMode levelType)
    {
        // Multiplayer and DailyChallenge sessions send no start event, so `GetEventLevelName`'s
        // Multiplayer branch is never reached from here.
        if (levelType == GameMode.Multiplayer || levelType == GameMode.DailyChallenge)
        {
            return;
        }
        string eventLevelName = SpilEvents.GetEventLevelName(levelType);
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("level", eventLevelName);
        // Score and stars are sent empty so the start event carries the same keys as the complete
        // event.
        eventParams.Add("score", string.Empty);
        eventParams.Add("stars", string.Empty);
        if (SpilEvents.LogEvents)
        {
            SpilEvents.EventLog(string.Concat("TrackLevelStartEvent: ", eventLevelName));
        }
        SpilEvents.SendCustomEvent("levelStart", eventParams, false);
    }

    public static void TrackLevelCompleteEvent(float score, int starsEarned)
    {
        // When no `LevelManager` instance exists, the event is dropped and only an error is
        // logged.
        if (LevelManager.Instance == null)
        {
            Debug.LogError("LevelManager.Instance == null");
        }
        else
        {
            string eventLevelName = SpilEvents.GetEventLevelName(GameController.GameMode);
            // The cast truncates toward zero, so a score of 1234.9 is sent as "1234", while the
            // log line keeps the raw float.
            int wholeScore = (int)score;

            var eventParams  = new Dictionary<string, string>();
            eventParams.Add("level", eventLevelName);
            eventParams.Add("score", wholeScore.ToString());
            eventParams.Add("stars", starsEarned.ToString());

            if (SpilEvents.LogEvents)
            {
                SpilEvents.EventLog(string.Concat(new object[] { "TrackLevelCompleteEvent: ", eventLevelName, ", ", score, ", ", starsEarned }));
            }
            SpilEvents.SendCustomEvent("levelComplete", eventParams, false);
        }
    }

    public static void TrackLevelFailedEvent(int score, int starsEarned)
    {
        string eventLevelName = SpilEvents.GetEventLevelName(GameController.GameMode);
        if (string.IsNullOrEmpty(eventLevelName))
        {
            SpilEvents.EventLog("NOT SENT TrackLevelFailedEvent: NULL");
        }
        else
        {
            // Both positions fall back to the origin when their manager or player is missing,
            // which makes the distance 0.
            Vector3 startPosition = Vector3.zero;
            Vector3 playerPosition = Vector3.zero;
            if (TrackManager.Instance != null)
            {
                startPosition = TrackManager.Instance.GetStartingPosition(null);
            }
            if (LevelManager.Instance != null && LevelManager.Instance.PhysicalPlayer != null)
            {
                playerPosition = LevelManager.Instance.PhysicalPlayer.rigidbody.position;
            }
            // Progress is measured along x only, clamped at 0, and rounded up to 100-unit steps.
            // For example, start x 10 and player x 260 gives 250, then 2.5, then 3 steps. Exactly
            // 200 units gives 2, and a player behind the start gives 0.
            float distance = playerPosition.x - startPosition.x;
            distance = Mathf.Max(0f, distance);
            int stepLength = 100;
            int stepsReached = Mathf.CeilToInt(distance / stepLength);

            var eventParams = new Dictionary<string, string>();
            eventParams.Add("level", eventLevelName);
            eventParams.Add("score", string.Empty);
            eventParams.Add("stars", string.Empty);
            // An extra "achievement" key that is sent only with failed-level events.
            eventParams.Add("achievement", stepsReached.ToString());

            if (SpilEvents.LogEvents)
            {
                SpilEvents.EventLog(string.Concat("TrackLevelFailedEvent: ", eventLevelName));
            }
            SpilEvents.SendCustomEvent("levelFailed", eventParams, false);
        }
    }

    public static void TrackIAPPurchasedEvent(string skuId, string transactionId, string purchaseToken)
    {
        // An empty or null transaction id is replaced with "-" before it is logged and sent.
        if (string.IsNullOrEmpty(transactionId))
        {
            transactionId = "-";
        }
        if (LogEvents)
        {
            SpilEvents.EventLog(string.Concat(new string[] { "TrackIAPPurchasedEvent: ", skuId, ", ", transactionId }));
        }
        Spil.Instance.TrackIAPPurchasedEvent(skuId, transactionId, purchaseToken);
    }

    public static void TrackIAPRestoredEvent(string skuId, string originalTransactionId, DateTime originalPurchaseDate)
    {
        if (string.IsNullOrEmpty(originalTransactionId))
        {
            originalTransactionId = "-";
        }
        // Formats the date as ISO 8601 with milliseconds. The K specifier writes "Z" for UTC, a
        // numeric offset for local time, and nothing for an unspecified kind.
        string purchaseDate = originalPurchaseDate.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
        if (string.IsNullOrEmpty(purchaseDate))
        {
            purchaseDate = "0";
        }
        if (LogEvents)
        {
            SpilEvents.EventLog(string.Concat(new string[] { "TrackIAPRestoredEvent: ", skuId, ", ", originalTransactionId, ", ", purchaseDate }));
        }
        Spil.Instance.TrackIAPRestoredEvent(skuId, originalTransactionId, purchaseDate);
    }

    public static void TrackIAPFailedEvent(string error, string skuId)
    {
        if (LogEvents)
        {
            SpilEvents.EventLog(string.Concat(new string[] { "TrackIAPFailedEvent: ", error, ", ", skuId }));
        }
        Spil.Instance.TrackIAPFailedEvent(error, skuId);
    }

    public static void TrackPlayerDiesEvent(string levelName)
    {
        if (LogEvents)
        {
            SpilEvents.EventLog(string.Concat("TrackPlayerDiesEvent: ", levelName));
        }
        Spil.Instance.TrackPlayerDiesEvent(levelName);
    }

    public static void SendCustomEvent(string eventName)
    {
        if (LogEvents)
        {
            SpilEvents.EventLog(string.Concat("SendCustomEvent: ", eventName));
        }
        Spil.Instance.SendCustomEvent(eventName);
    }

    /// <summary>
    /// The `log` flag lets wrapper methods that already wrote a specific line skip this generic
    /// one. Each string value is copied into a new object-valued dictionary sized to the source,
    /// and keys stay unique because they come from a dictionary.
    /// </summary>
    public static void SendCustomEvent(string eventName, Dictionary<string, string> eventParams, bool log = true)
    {
        if (LogEvents)
        {
            if (log)
            {
                SpilEvents.EventLog(string.Concat("SendCustomEvent with params: ", eventName));
            }
        }
        Dictionary<string, object> spilEventParams = new Dictionary<string, object>(eventParams.Count);
        foreach (KeyValuePair<string, string> eventParam in eventParams)
        {
            spilEventParams.Add(eventParam.Key, eventParam.Value);
        }
        Spil.Instance.SendCustomEvent(eventName, spilEventParams);
    }

    public static void TrackWalletInventoryEvent(string reason, string location, List<SpilGames.Unity.Helpers.GameData.TrackingCurrency> trackingCurrencies, List<SpilGames.Unity.Helpers.GameData.TrackingItem> trackingItems)
    {
        // The last two SDK arguments are always passed as null.
        Spil.Instance.TrackWalletInventoryEvent(reason, location, trackingCurrencies, trackingItems, null, null);
    }

	public static void TrackEndlessModeStartEvent()
	{
		
	}

	public static void TrackEndlessModeEndEvent(float furthestDistance)
	{
		
	}

	public static void TrackPlayerLevelUpEvent(int playerLevel)
	{
		var eventParams = new Dictionary<string, string>();
		// Sends the numeric player level under "level", unlike the level events, which send a
		// level name string under that key.
		eventParams.Add("level", playerLevel.ToString());
		
		if (LogEvents)
		{
			EventLog("TrackPlayerLevelUpEvent: " + playerLevel);
		}
		SendCustomEvent("levelUp", eventParams, false);
	}

	public static void TrackHasWatchedAd(string action, string location)
	{
		// Nothing is logged for this event, even when `LogEvents` is on.
		var eventParams = new Dictionary<string, string>();
		eventParams.Add("action", action);
		eventParams.Add("location", location);
		
		SendCustomEvent("rewardVideo", eventParams, false);
	}

    public static void TrackUCLCreateEvent(string levelId, string creatorId)
    {
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("levelId", levelId);
        eventParams.Add("creatorId", creatorId);
        
        if (LogEvents)
        {
            EventLog("TrackUCLCreateEvent: " + levelId + ", " + creatorId);
        }
        SendCustomEvent("levelCreate", eventParams, false);
    }

    public static void TrackUCLDownloadEvent()
    {
        var eventParams = new Dictionary<string, string>();
        // The level id, rating and creator all come from the currently selected local track in
        // `PlayerData`, so that track must be set before calling.
        eventParams.Add("levelId", PlayerData.selectedLocalTrackName);
        eventParams.Add("rating", PlayerData.selectedLocalTrackRating.ToString());
        eventParams.Add("creatorId", PlayerData.selectedLocalTrackCreatorId);
        
        if (LogEvents)
        {
            EventLog("TrackUCLDownloadEvent: " + PlayerData.selectedLocalTrackName + ", " + PlayerData.selectedLocalTrackRating.ToString() + ", " + PlayerData.selectedLocalTrackCreatorId);
        }
        SendCustomEvent("levelDownload", eventParams, false);
    }

    public static void TrackUCLRateEvent(bool isUserRatingUp)
    {
        // A vote is sent as +1 for up and -1 for down, not as the track's stored rating.
        int rating = isUserRatingUp ? 1 : -1;
        
        var eventParams = new Dictionary<string, string>();
        eventParams.Add("levelId", PlayerData.selectedLocalTrackName);
        eventParams.Add("rating", rating.ToString());
        eventParams.Add("creatorId", PlayerData.selectedLocalTrackCreatorId);
        
        if (LogEvents)
        {
            EventLog("TrackUCLRateEvent: " + PlayerData.selectedLocalTrackName + ", " + rating.ToString() + ", " + PlayerData.selectedLocalTrackCreatorId);
        }
        SendCustomEvent("levelRate", eventParams, false);
    }

    internal static void TrackUpgradeStatEvent(string identifier, int statNumber, int statValue)
    {
        // Sends nothing and ignores all its parameters; it only writes a warning.
        Debug.LogWarning("This event should not be sent anymore as this is a blacklisted event!");
    }

	public static void TrackTutorialEvent(int tutorialState)
	{
		string step = GetTutorialMilestoneParam(tutorialState);
		if (LogEvents)
		{
			// The log line is written before the step is validated.
			EventLog("TrackMilestoneAchievedEvent: " + step);
		}

		if (string.IsNullOrEmpty(step))
		{
			Debug.LogError("TrackTutorialEvent TrackMilestoneAchievedEvent parameter is null! Not sending null params for milestones");
			return;
		}
		Spil.Instance.TrackMilestoneAchievedEvent(step);
	}

	private static string GetTutorialMilestoneParam(int tutorialState)
	{
		// State -1 stands for tutorial completion and is reported under the step 16 label.
		if (tutorialState == -1)
		{
			return "tutorial_step016_Completed";
		}

		// D3 pads the state to three digits. State 7 gives "tutorial_step007_worldmapSelectLevel",
		// an unlisted state such as 20 gives "tutorial_step020_unknown", and -2 gives
		// "tutorial_step-002_unknown".
		string baseParam = "tutorial_step" + tutorialState.ToString("D3") + "_{0}";

		switch (tutorialState)
		{
			case 1:
				return string.Format(baseParam, "charSelect");
			case 2:
				return string.Format(baseParam, "continueToLevel1");
			case 3:
				return string.Format(baseParam, "moveButtons");
			case 4:
				return string.Format(baseParam, "rotateButtons");
			case 5:
				return string.Format(baseParam, "stunts");
			case 6:
				return string.Format(baseParam, "resultsContinue");
			case 7:
				return string.Format(baseParam, "worldmapSelectLevel");
			case 8:
				return string.Format(baseParam, "recommendedRide");
			case 9:
				return string.Format(baseParam, "selectNewRide");
			case 10:
				return string.Format(baseParam, "purchaseNewRide");
			case 11:
				return string.Format(baseParam, "backToWorldmap");
			case 12:
				return string.Format(baseParam, "startLevel2");
			case 13:
				return string.Format(baseParam, "purchasePowerup");
			case 14:
				return string.Format(baseParam, "activatePowerup");
			case 15:
				return string.Format(baseParam, "pickupDiamond");
			default:
				return string.Format(baseParam, "unknown");
		}
	}

    private static void EventLog(string log)
    {
        // Checks the flag again, so any call that reaches `EventLog` is still silent when logging
        // is off.
        if (LogEvents)
        {
            Debug.Log("[EVENT] " + log);
        }
    }
}
