/*
 * Singleton that keeps tutorial steps by key, shows at most one step at a time, and tracks
 * tutorial progress as an integer state where -1 means no tutorial is running. ShowStep and
 * HideStep must be called with the same key. EndTutorial clears the state, marks the tutorial as
 * played in player data, and then saves.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : Singleton<TutorialManager> {

	public static bool ShouldPlayTutorial;
	private static int tutorialState = -1;

	/// <summary>
	/// Sends a tutorial event only when the value actually changes, so setting the same state twice
	/// is tracked once.
	/// </summary>
	public static int TutorialState {
		get { return tutorialState; }
		set {
			if (tutorialState != value) {
				SpilEvents.TrackTutorialEvent(value);
			}
			tutorialState = value;
		}
	}

	string currentShowingStep;
	Dictionary<string, TutorialStep> steps = new Dictionary<string, TutorialStep>();
	
	private ParsedDataSheet DataSheet {
		get { return GameController.DataSheet; }
	}

	// ======================================

	public void AddStep(string key, TutorialStep step) {
		if (steps.ContainsKey(key)) {
			Debug.LogWarning("TutorialManager: Adding step that already exists in dictionary!");
			steps[key] = step;
		} else {
			steps.Add(key, step);
		}
	}

	public void RemoveStep(string key) {
		steps.Remove(key);
	}

	/// <summary>
	/// The state is set before the checks below, so it changes and is tracked even when the step is
	/// then refused.
	/// </summary>
	public void ShowStep(string key, int stateIndex) {
		TutorialState = stateIndex;
		if (!string.IsNullOrEmpty(currentShowingStep)) {
			Debug.LogError("Unable to show step, already showing another: " + currentShowingStep);
			return;
		}

		if (!steps.ContainsKey(key)) {
			Debug.LogError(key + " does not exist!");
			return;
		}

		currentShowingStep = key;
		TutorialStep step = steps[currentShowingStep];
		StartCoroutine(step.ShowRoutine());
	}

	/// <summary>
	/// Ignores any key other than the step being shown. A step with BlockStepHiding stays visible
	/// and stays current, so the next ShowStep call is refused.
	/// </summary>
	public void HideStep(string key) {
		if (string.IsNullOrEmpty(currentShowingStep)) {
			return;
		}
		if (currentShowingStep != key) {
			return;
		}
		if (!steps.ContainsKey(currentShowingStep)) {
			Debug.LogWarning(currentShowingStep + " does not exist!");
			currentShowingStep = null;
			return;
		}

		TutorialStep step = steps[currentShowingStep];
		if (step.BlockStepHiding) {
			return;
		}

		step.Hide();
		currentShowingStep = null;
	}

	public bool IsShowing(string key) {
		return currentShowingStep == key;
	}

	public bool IsShowingAnyStep() {
		return !string.IsNullOrEmpty(currentShowingStep) && tutorialState != -1;
	}

	/// <summary>
	/// Player data is saved only after the tutorial flags are set, so the saved data records the
	/// tutorial as finished.
	/// </summary>
	public void EndTutorial() {
        currentShowingStep = null;
        TutorialState = -1;
        ShouldPlayTutorial = false;
        GameController.PlayerData.didPlayTutorial = true;
        GameController.PlayerData.Packs.showPackForReturningPlayer = false;
        Singleton<GameController>.Instance.CheckIfUserHasNewGameVersion();

        DataSheet.CooldownTimes.StartTimeLimitedOffers(ignoreIfHasAlreadyBought: false, onlyResetAfterThreshold: false);
        Singleton<GameController>.Instance.SavePlayerData();

        Singleton<UnityIAP>.Instance.ReInitialize();
	}

	// ======================================

	/// <summary>
	/// Values of TutorialState: -1 when no tutorial runs, 13 while the power-up screen's step
	/// shows, 14 for step_14, the third attempt that gets its power-up for free.
	/// </summary>
	public static class TutorialStates {
		public const int None = -1;
		public const int NOT_IN_TUTORIAL = -1;
		public const int TUTORIAL_POWERUP_MODAL = 13;
		public const int TUTORIAL_LEVEL_ATTEMPT_3 = 14;
	}
}
