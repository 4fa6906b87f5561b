/*
 * Global back-press check evaluated on each call. Escape pressed this frame, or the optional
 * external handler returning true, counts as back, unless BlockBackFunctionality suppresses both.
 */
using UnityEngine;

namespace FENRIREX
{
	[PropertyReferenceDrawer(PropertyReferenceDrawerAttribute.DisplayMode.FENRIREXMode)]
	public static class TSBackPressHandler 
    {
        public static bool BlockBackFunctionality;

        public delegate bool ExternalBackPressHandler();
        public static ExternalBackPressHandler didPressBackHandle;

		public static bool DidPressBack()
		{
            if (BlockBackFunctionality)
            {
                return false;
            }
			bool shouldCloseFromKeyboard = Input.GetKeyDown(KeyCode.Escape);
            if (didPressBackHandle == null)
            {
                return shouldCloseFromKeyboard;
            }
			// Because || short-circuits, the external handler is not called on a frame where
			// Escape was pressed.
			return shouldCloseFromKeyboard || didPressBackHandle();
		}
	}

}
