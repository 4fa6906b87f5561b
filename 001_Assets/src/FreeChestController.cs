/*
 * Base class for a free chest button that switches between a ready and a not-ready state.
 * Subclasses decide readiness through CheckChestReadyState and get OnChestWillOpen just before a
 * reward is granted. Update polls readiness every frame, but buttons and tweens change only when
 * the state flips. Tapping the not-ready button shows a tooltip for about three seconds. Tapping
 * the ready button generates a random reward for the chest type and hands it to the RewardManager.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;

public abstract class FreeChestController : MonoBehaviour
{
    [SerializeField] private ChestType chestType;
    
    [SerializeField]
    protected GameObject chestReadyButton;
    [SerializeField]
    protected GameObject chestNotReadyButton;
    [SerializeField]
    protected GameObject chestNotReadyTooltip;

    [SerializeField]
    private TSEffectsGroup chestNotReadyTooltipIn;

    [SerializeField]
    private TSEffectsGroup chestNotReadyTooltipOut;

    [Header("SHake")]
    [SerializeField]
    private List<UITweener> chestTweens = new List<UITweener>();

    protected abstract bool CheckChestReadyState();
    protected abstract void OnChestWillOpen();

    private Coroutine tooltipRoutine;
    /// <summary>
    /// Stays null until the first check, so the first call always applies the visuals. After that,
    /// the visuals are applied only when the ready state changes.
    /// </summary>
    private bool? previousReadyState;

    protected PlayerData PlayerData => GameController.PlayerData;
    protected ParsedDataSheet DataSheet => GameController.DataSheet;

    protected ChestType GetChestType()
    {
        return chestType;
    }

    /// <summary>
    /// Stops any running tooltip and hides it, then re-checks readiness. The visuals change only if
    /// the state differs from the last one seen.
    /// </summary>
    public void UpdateValues()
    {
        if (tooltipRoutine != null)
        {
            StopCoroutine(tooltipRoutine);
            tooltipRoutine = null;

            if (chestNotReadyTooltip != null)
            {
                chestNotReadyTooltip.SetActive(false);
            }
        }
        
        UpdateChestState();
    }

    protected virtual void Update()
    {
        UpdateChestState();
    }

    private void UpdateChestState()
    {
        bool chestReadyState = CheckChestReadyState();
        // A flip to ready plays every shake tween forward, and a flip to not ready resets them to
        // their start. Null tweens are skipped, and the tooltip is hidden on every change.
        if (previousReadyState == null || previousReadyState != chestReadyState)
        {
            chestReadyButton.SetActive(chestReadyState);
            chestNotReadyButton.SetActive(!chestReadyState);

            chestNotReadyTooltip.SetActive(false);

            foreach (var chestTween in chestTweens)
            {
                if (chestTween == null)
                {
                    continue;
                }
                
                if (chestReadyState)
                {
                    chestTween.PlayForward();
                }
                else
                {
                    chestTween.ResetToBeginningManual(true);
                }
            }

            previousReadyState = chestReadyState;
        }
    }

    public void ViewWillDisappear()
    {
        if (chestNotReadyTooltip != null)
        {
            chestNotReadyTooltip.SetActive(false);
        }

        if (tooltipRoutine != null)
        {
            StopCoroutine(tooltipRoutine);
        }

        tooltipRoutine = null;
    }

    /// <summary>
    /// Restarts the tooltip from the beginning on each tap, but only while the not-ready button is
    /// visible.
    /// </summary>
    public void OnNotReadyClick()
    {
        if (tooltipRoutine != null)
        {
            StopCoroutine(tooltipRoutine);
        }

        if (chestNotReadyButton != null && chestNotReadyButton.activeSelf)
        {
            tooltipRoutine = StartCoroutine(NotReadyToolTipRoutine());
        }
    }

    /// <summary>
    /// Shows the tooltip and plays its intro, waits 3 seconds of real time, and plays the outro.
    /// After a further 0.2 seconds it hides the tooltip. Real time keeps the timing the same when
    /// the game's time scale changes.
    /// </summary>
    private IEnumerator NotReadyToolTipRoutine()
    {
        if (chestNotReadyTooltip != null)
        {
            chestNotReadyTooltip.SetActive(true);
        }

        if (chestNotReadyTooltipIn != null)
        {
            chestNotReadyTooltipIn.Play(true);
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(3);

        if (chestNotReadyTooltipOut != null)
        {
            chestNotReadyTooltipOut.Play(true);
        }

        yield return CoroutineUtil.WaitForSecondsRealtime(0.2f);

        if (chestNotReadyTooltip != null)
        {
            chestNotReadyTooltip.SetActive(false);
        }

        tooltipRoutine = null;
    }

    /// <summary>
    /// Re-checks readiness at tap time. OnChestWillOpen runs only after a reward exists and a
    /// RewardManager is present, so the subclass hook is skipped when no reward can be granted.
    /// </summary>
    public virtual void OnReadyClick()
    {
        bool chestReadyState = CheckChestReadyState();
        if (chestReadyState)
        {
            DataReward chestReward = GameController.DataSheet.Chests.GenerateRandomChestRewards(chestType);
            if (SingleSceneSingleton<RewardManager>.Instance == null || chestReward == null)
            {
                return;
            }

            OnChestWillOpen();
            
            // The chest type is stored on RewardManager before Reward is called.
            RewardManager.activeRewardChestType = chestType;
            SingleSceneSingleton<RewardManager>.Instance.Reward(RewardSource.Chest, chestReward, "Level Select", string.Empty, null, 0);
        }
    }
}
