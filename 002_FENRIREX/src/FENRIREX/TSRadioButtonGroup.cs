/*
 * Tracks which one of a list of radio buttons is selected. A button turning on is found in the
 * list by reference, then SetSelectedIndex stores its index, turns its toggle on and tells
 * OnOptionSelected listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FENRIREX
{
	public class TSRadioButtonGroup : MonoBehaviour
	{
		[SerializeField]
		public List<TSRadioButton> radioButtons = new List<TSRadioButton>();

		[SerializeField]
		private int selectedRadioButton = -1;

		public Action<int> OnOptionSelected = delegate (int a) { };

		public void OnRadioButtonValueChanged(TSRadioButton radioButton, bool newValue)
		{
			int index;
			for (index = 0; index < radioButtons.Count; ++index)
			{
				if (radioButtons[index] == radioButton)
				{
					break;
				}
			}
			
			// A button that is not in the list, or one turning off, changes nothing, so turning a
			// button off never clears the selection.
			if(index == radioButtons.Count || !newValue)
			{
				return;
			}

			SetSelectedIndex(index);
		}

		public void SetSelectedIndex(int index)
		{
			// Choosing the current index again returns early, so listeners are not told twice
			// about the same choice.
			if(index == this.selectedRadioButton)
			{
				return;
			}

			if(index >= radioButtons.Count || index < 0)
			{
				FENRIREXDebug.LogError("TSRadioButtonGroup:SetSelectedIndex: IndexOutOfBounds, unable to set selected index!");
				return;
			}

			this.selectedRadioButton = index;
			radioButtons[this.selectedRadioButton].toggle.isOn = true;

			OnOptionSelected(this.selectedRadioButton);
		}
	}
}
