/*
 * Runs a free chest gated only by a cooldown that is stored in PlayerData under its own key.
 * Opening the chest restarts the cooldown, and each frame Update shows the time left as HH:MM:SS
 * while the chest is not ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeChestView : FreeChestController
{
    public const string C_TIMECHEST_COOLDOWN_KEY = "time_chest_cooldown";

    [SerializeField] private Text textCountdownForChest;

    protected override bool CheckChestReadyState()
    {
        return PlayerData.CooldownTimes.IsOnCooldown(C_TIMECHEST_COOLDOWN_KEY) == false;
    }

    protected override void OnChestWillOpen()
    {
        PlayerData.CooldownTimes.SetCooldownUtcNow(C_TIMECHEST_COOLDOWN_KEY);
    }

    protected override void Update()
    {
        base.Update();
        bool chestReady = CheckChestReadyState();
        if (chestReady == false)
        {
            if (textCountdownForChest != null)
            {
                // Remaining seconds are read from the same key that OnChestWillOpen sets.
                var timeCountdown = PlayerData.CooldownTimes.GetTimeLeftInSecondsOnCooldown(C_TIMECHEST_COOLDOWN_KEY);
                textCountdownForChest.text = TimeToStringUtil.SecondsToStringHHMMSS(timeCountdown);
            }
        }
    }
}
