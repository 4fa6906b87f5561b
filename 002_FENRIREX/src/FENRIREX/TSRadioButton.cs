/*
 * Links a Toggle to a TSRadioButtonGroup: while editing outside play mode it fills any missing
 * group references from parent objects, and it passes each value change on to its group.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace FENRIREX
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(Toggle))]
	public class TSRadioButton : MonoBehaviour
	{
		[ReadOnly]
		[SerializeField]
		public Toggle toggle;

		[ReadOnly]
		[SerializeField]
		public TSRadioButtonGroup buttonGroup;

		[HideInInspector]
		public UnityAction<bool> onValueChanged;

		[HideInInspector]
		public bool editor_didInitialiseRadioButton = false;

		void OnEnable()
		{
			// Runs only while editing. References that are already set are kept, and the lookups
			// add no cost at run time.
			if (Application.isEditor && !Application.isPlaying)
			{
				if (buttonGroup == null)
				{
					buttonGroup = GetComponentInParent<TSRadioButtonGroup>();
				}

				if (toggle.group == null)
				{
					toggle.group = GetComponentInParent<ToggleGroup>();
				}
			}
		}

		public void OnValueChanged(bool newValue)
		{
			if (this.buttonGroup != null)
			{
				buttonGroup.OnRadioButtonValueChanged(this, newValue);
			}
			else
			{
				FENRIREXDebug.LogWarning("TSRadioButton value changed but doesn't belong to a buttonGroup!");
			}
		}
	}
}
