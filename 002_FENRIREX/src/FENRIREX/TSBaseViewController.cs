/*
 * Base for screens driven by a TSNavigationController. It keeps a transition flag that subclasses
 * can extend through the virtual setter.
 */
using UnityEngine;

namespace FENRIREX {
	[RequireComponent(typeof(CanvasGroup))]
	public abstract class TSBaseViewController : MonoBehaviour
	{
		private bool isInTransition;

		public TSNavigationController NavigationController 
		{
			get;
			set;
		}

		public bool IsInTransition 
		{
			get { return isInTransition; }
		}

		public virtual void SetIsInTransition(bool value)
		{
			isInTransition = value;
		}

		[Exposed("Back")]
		public virtual void Back()
		{
			// Without an assigned controller, Back only logs a warning and does nothing.
			if (NavigationController == null) {
				FENRIREXDebug.LogWarning("Attempting to use NavigationController features without a NavigationController being set!");
				return;
			}
			NavigationController.PopViewController(true);
		}

	}
}
