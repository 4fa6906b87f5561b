/*
 * Decides at Awake whether the GameObject is active. The default state is applied first, and then
 * androidOverride, when it is not None, replaces it.
 */
using UnityEngine;

public class PlatformSpecificObject : MonoBehaviour
{
    public enum ObjectState
    {
        None,
        Enabled,
        Disabled
    }

    public ObjectState androidOverride;
    public ObjectState iosOverrride;
    public ObjectState tvosOverride;
    public ObjectState defaultState = ObjectState.Enabled;

    private void Awake()
    {
        // Stays null only when neither setting picks a state, and in that case SetActive is
        // skipped.
        bool? shouldEnable = null;

        if (defaultState == ObjectState.Enabled)
        {
            shouldEnable = true;
        }
        else if (defaultState == ObjectState.Disabled)
        {
            shouldEnable = false;
        }

        // The Android setting wins over the default: an Enabled default with a Disabled override
        // deactivates the object.
        if (androidOverride == ObjectState.Enabled)
        {
            shouldEnable = true;
        }
        else if (androidOverride == ObjectState.Disabled)
        {
            shouldEnable = false;
        }

        if (shouldEnable.HasValue)
        {
            gameObject.SetActive(shouldEnable.Value);
        }
    }
}
