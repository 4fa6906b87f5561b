/*
 * Base menu screen that shows and hides its panel and returns to the previous screen on back
 * press. StartTransitionIn and StartTransitionOut either snap the panel's CanvasGroup alpha, run a
 * short fade when no effects groups are set, or play every configured TSEffectsGroup and wait for
 * all of them to report finished. The appear and disappear hooks are empty virtual methods, except
 * that ViewDidAppear focuses DefaultSelected. The two effect routines share the finish flags and
 * counter, so only one of them should run at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace FENRIREX
{
	[PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
	public class TSViewController : TSBaseViewController
	{
		[SerializeField]
		protected bool DisableInput = false;
		[SerializeField]
		protected GameObject DefaultSelected;
		
		[SerializeField]
		protected List<TSEffectsGroup> transitionInTween = new List<TSEffectsGroup>();
		[SerializeField]
		protected bool playTransitionInTweenForward = true;
		[SerializeField]
		protected List<TSEffectsGroup> transitionOutTween = new List<TSEffectsGroup>();
		[SerializeField]
		protected bool playTransitionOutTweenForward = true;
		//Not used if the transition in and out use tweens.
		[SerializeField]
		protected bool playFallbackTransitionUnscaled = true;

		private CanvasGroup viewControllerPanel;
		/// <summary>
		/// Looks up the CanvasGroup lazily and caches it; it looks again on every access while none
		/// is found, and may return null.
		/// </summary>
		public CanvasGroup ViewControllerPanel
		{
			get
			{
				if (viewControllerPanel == null)
				{
					viewControllerPanel = gameObject.GetComponent<CanvasGroup>();
				}
				return viewControllerPanel;
			}
		}

		/// <summary>
		/// Checks for a back press once per call and calls Back only when input is not disabled.
		/// </summary>
		public virtual void HandleInput()
		{
			if (!DisableInput)
			{
				if (TSBackPressHandler.DidPressBack())
				{
					Back();
				}	
			}
		}

		public virtual void ViewWillAppear(bool animated)
		{
		}

		/// <summary>
		/// Overrides should call this base method to keep the default focus behaviour.
		/// </summary>
		public virtual void ViewDidAppear(bool animated)
		{
			if (DefaultSelected != null)
			{
				UGUIUtil.SetSelectedGameObject(DefaultSelected);
			}
		}

		public virtual void ViewWillDisappear(bool animated)
		{
		}

		public virtual void ViewDidDisappear(bool animated)
		{
		}

		public virtual void SetDefaultSelected (GameObject gameObject)
		{
			DefaultSelected = gameObject;
		}

		/// <summary>
		/// Returns the running coroutine so callers can yield on it; null means the screen is
		/// already fully shown. The object is activated first because a coroutine cannot start on
		/// an inactive GameObject.
		/// </summary>
		public Coroutine StartTransitionIn(bool animated)
		{
			if (gameObject == null) { return null; }
			if(!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			if (animated)
			{
				if (transitionInTween.Count == 0)
				{
					return StartCoroutine(FadeRoutine(1f));
				}
				return StartCoroutine(WaitForTransitionInRoutine());
			}
			else
			{
				if (ViewControllerPanel != null)
				{
					ViewControllerPanel.alpha = 1f;
				}
				return null;
			}
		}

		/// <summary>
		/// Animated exits also activate the object so the coroutine can start; a non-animated exit
		/// hides the panel and deactivates it at once.
		/// </summary>
		public Coroutine StartTransitionOut(bool animated)
		{
			if (animated)
			{
				if(!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}
				if (transitionOutTween.Count == 0)
				{
					return StartCoroutine(FadeRoutine(0f));
				}
				return StartCoroutine(WaitForTransitionOutRoutine());
			}
			else
			{
				if (ViewControllerPanel != null)
				{
					ViewControllerPanel.alpha = 0f;
				}
				if (gameObject.activeSelf)
				{
					gameObject.SetActive(false);
				}
				return null;
			}
		}

		private bool isTransitioningIn = false;
		private bool isTransitionFinished = false;
		protected virtual IEnumerator WaitForTransitionInRoutine()
		{
			// Waits one frame before resetting the shared flags and starting the effects.
			yield return null;
			isTransitionFinished = false;
			isTransitioningIn = true;
			for (int i = 0; i < transitionInTween.Count; i++)
			{
				TSEffectsGroup tween = transitionInTween[i];
				if (tween == null)
				{
					OnTransitionFinished();
					continue;
				}
				if (tween.onFinished == null)
				{
					tween.onFinished = new UnityEvent();
				}
				// Each group reports back through OnTransitionFinished, which counts completions.
				tween.onFinished.AddListener(OnTransitionFinished);
				tween.Play(playTransitionInTweenForward);
			}
			// Polls at the end of each frame until the last group has reported finished.
			while (!isTransitionFinished)
			{
				yield return CoroutineUtil.WaitForEndOfFrame;
			}
			// Listeners are removed again; otherwise each later transition would add another one,
			// and a single finish would be counted several times.
			for (int i = 0; i < transitionInTween.Count; i++)
			{
				TSEffectsGroup tween = transitionInTween[i];
				if (tween == null)
				{
					continue;
				}
				if (tween.onFinished == null)
				{
					tween.onFinished = new UnityEvent();
				}
				tween.onFinished.RemoveListener(OnTransitionFinished);
			}
		}

		private int finishedTransitionsCounter = 0;
		protected virtual IEnumerator WaitForTransitionOutRoutine()
		{
			yield return null;
			isTransitionFinished = false;
			isTransitioningIn = false;
			for (int i = 0; i < transitionOutTween.Count; i++)
			{
				TSEffectsGroup tween = transitionOutTween[i];
				if (tween == null)
				{
					OnTransitionFinished();
					continue;
				}
				if (tween.onFinished == null)
				{
					tween.onFinished = new UnityEvent();
				}
				tween.onFinished.AddListener(OnTransitionFinished);
				tween.Play(playTransitionOutTweenForward);
			}
			while (!isTransitionFinished)
			{
				yield return CoroutineUtil.WaitForEndOfFrame;
			}
			for (int i = 0; i < transitionOutTween.Count; i++)
			{
				TSEffectsGroup tween = transitionOutTween[i];
				if (tween == null)
				{
					continue;
				}
				if (tween.onFinished == null)
				{
					tween.onFinished = new UnityEvent();
				}
				tween.onFinished.RemoveListener(OnTransitionFinished);
			}
		}

		private void OnTransitionFinished()
		{
			finishedTransitionsCounter++;
			// For example, with three groups, the third callback raises the counter to 3, which is
			// at least 3, so it resets to 0 and marks the transition finished.
			if ((isTransitioningIn && finishedTransitionsCounter >= transitionInTween.Count) ||
				(!isTransitioningIn && finishedTransitionsCounter >= transitionOutTween.Count))
			{
				finishedTransitionsCounter = 0;
				isTransitionFinished = true;
			}
		}

		/// <summary>
		/// Fades over 0.2 seconds with a squared ease-in. Halfway through, at 0.1 seconds, t is 0.5
		/// and becomes 0.25, so a fade from 0 to 1 is at alpha 0.25.
		/// </summary>
		protected IEnumerator FadeRoutine(float goalAlpha)
		{
			if (ViewControllerPanel == null)
			{
				yield break;
			}
			float startAlpha = ViewControllerPanel.alpha;
			float duration = 0.2f;
			float time = 0f;
			while (time < duration)
			{
				if (playFallbackTransitionUnscaled)
				{
					time += Time.unscaledDeltaTime;
				}
				else
				{
					time += Time.deltaTime;
				}
				float t = time / duration;
				t = t * t; //Ease in

				ViewControllerPanel.alpha = Mathf.Lerp(startAlpha, goalAlpha, t);
				yield return CoroutineUtil.WaitForEndOfFrame;
			}
			// The last frame can push time past the duration, so the exact goal alpha is set at
			// the end.
			ViewControllerPanel.alpha = goalAlpha;
		}
	}
}
