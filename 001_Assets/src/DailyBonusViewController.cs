/*
 * Shows a month of daily bonus cells. Each time the view appears, it destroys the old cells,
 * creates one cell per day of the data sheet's month numbered from 1, and starts a coroutine that
 * switches the cells on and animates them one after another. isAnimating blocks continue and back
 * until that reveal finishes. Continuing pops this view only when it is the local top view and not
 * in transition, and the cells are destroyed again when the view disappears.
 */
using System.Collections;
using System.Collections.Generic;
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public sealed class DailyBonusViewController : TSViewController
{
    #region Inspector Fields

    [SerializeField] GridLayoutGroup    gridContainer;
    [SerializeField] DailyBonusGridCell gridCellPrefab;
    /// <summary>
    /// Seconds between cell reveals, also waited once after the last cell; e.g. 30 days at 0.05
    /// gives 0.2 + 31 × 0.05 = 1.75 seconds before input is accepted.
    /// </summary>
    [SerializeField] float              inDelayPerCell;

    #endregion


    #region Private Fields

    private List<DailyBonusGridCell> activeGridCells = new List<DailyBonusGridCell>();
    private Coroutine                dailyLoginRoutine;
    private bool                     isAnimating;

    #endregion


    #region TSViewController

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        UpdateUserValues();
    }

   /// <summary>
   /// Destroys every cell before the base call, so the next appearance starts from an empty list.
   /// </summary>
   public override void ViewDidDisappear(bool animated)
	{
		for(int i = 0; i < activeGridCells.Count; i++)
		{
			var cell = activeGridCells[i];
			Destroy(cell.gameObject);
		}

		activeGridCells.Clear();

		base.ViewDidDisappear(animated);
    }

    #endregion


    #region Update

    private void UpdateUserValues()
    {
        // Set before the cells are built, so input is blocked for the whole rebuild and reveal.
        isAnimating = true;

        for(int i = 0; i < activeGridCells.Count; i++)
        {
            var cell = activeGridCells[i];
            Destroy(cell.gameObject);
        }

        activeGridCells.Clear();

        DataMonthlyLoginModel monthlyLoginData = GameController.DataSheet.MonthlyLoginData;
        int daysInMonth                   = monthlyLoginData.GetDaysInMonth();

        for(int i = 0; i < daysInMonth; i++)
        {
            // Parented with worldPositionStays false, so each cell takes the grid's local space;
            // DailyLoginRoutine switches it on later.
            DailyBonusGridCell dailyBonusCell = Instantiate(gridCellPrefab, gridContainer.transform, false);
            dailyBonusCell.SetData(i + 1);
            activeGridCells.Add(dailyBonusCell);
        }

        // Stops an earlier reveal, so only one routine walks the list.
        if(dailyLoginRoutine != null)
        {
            StopCoroutine(dailyLoginRoutine);
        }

        dailyLoginRoutine = StartCoroutine(DailyLoginRoutine());
    }

    private IEnumerator DailyLoginRoutine()
    {
        yield return CoroutineUtil.WaitForSeconds(0.2f);

        for(int i = 0; i < activeGridCells.Count; i++)
        {
            activeGridCells[i].gameObject.SetActive(true);
            activeGridCells[i].PlayNewRewardEffects();
            yield return CoroutineUtil.WaitForSeconds(inDelayPerCell);
        }

        yield return CoroutineUtil.WaitForSeconds(inDelayPerCell);

        isAnimating = false;
    }

    #endregion


    #region Input

    /// <summary>
    /// Back goes through the same animation and top-view checks as the continue button.
    /// </summary>
    public override void Back()
    {
        OnContinueClick();
    }

    public void OnContinueClick()
    {
        if(isAnimating)
            return;

        // Pops only when this view is the navigation controller's local top view and no transition
        // is running.
        if(NavigationController != null && NavigationController.LocalTopViewController == this && IsInTransition == false)
        {
			NavigationController.PopViewController(true);
        }
    }

    #endregion
}
