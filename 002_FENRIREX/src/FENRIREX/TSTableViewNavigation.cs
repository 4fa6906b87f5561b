/*
 * Connects the table to key or gamepad focus. When the table's navigation object is selected,
 * OnSelect picks or restores a selected row, gives the EventSystem focus to that row's cell, and
 * asks the table to scroll the row into view.
 */
namespace FENRIREX
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(TSTableView))]
    public class TSTableViewNavigation : TSKeyNavigation
    {
        private TSTableView tableView;
        public TSTableView TableView
        {
            get
            {
                if (tableView == null)
                {
                    tableView = GetComponent<TSTableView>();
                }

                return tableView;
            }
        }

        /// <summary>
        /// When true, OnSelect does nothing while the handler reports no rows. When false, it
        /// carries on, and SelectCell(0) then fails if no rows have been laid out.
        /// </summary>
        public bool attemptToSelectOverridesWhenEmpty = true;
        /// <summary>
        /// A false argument is ignored. TableViewHandler must be assigned because it is
        /// dereferenced here.
        /// </summary>
        public void OnSelect(bool selected)
        {
            if (!selected)
            {
                return;
            }

            /* When initing the table from scratch, we don't have any
             * elements, which means we can't selec any elements. This
             * happens because selection from the EventSystem happens in
             * the Update-loop, while reloading/loading happens in the LayoutGroup,
             * which is before the Update-loop, causing it to initially not
             * load any elements. When we get elements in the next update, we
             * can perform the selection. */
            if (TableView.TableViewHandler.GetNumberOfRows(TableView) == 0 &&
                attemptToSelectOverridesWhenEmpty)
            {
                return;
            }

            if (TableView.SelectedCellIndex == -1)
            {
                // No cell is selected, select one.
                if (!TableView.SelectCell(0))
                {
                    // SelectCell fails only when row 0 is outside the laid-out rows.
                    return;
                }
                // Row 0 may not be loaded yet, in which case focus is not moved, but scrolling is
                // still requested.
                TSTableViewCell cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
                if (cell != null)
                {
                    UGUIUtil.SetSelectedGameObject(cell.gameObject);
                }
                TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
            }
            else
            {
                // A cell is already selected.
                if (TableView.IsCellVisible(TableView.SelectedCellIndex))
                {
                    // The selected row is fully visible and inside the pre-load area, so its cell
                    // should be loaded; it is re-marked Selected and given focus.
                    TSTableViewCell cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
                    if (cell != null)
                    {
                        cell.Selected = true;
                        UGUIUtil.SetSelectedGameObject(cell.gameObject);
                    }
                    else if (cell == null)
                    {
                        // Technically, this error shouldn't occur. But it might. So here's a debug message to inform you.
                        FENRIREXDebug.LogWarning("TSTableViewNavigation: Technically, this error shouldn't occur. But it might. So here's a debug message to inform you.", this);
                        TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
                    }
                }
                else
                {
                    // The selected cell currently isn't on-screen, scroll to it first.
                    TSTableViewCell cell = TableView.GetCellAtIndex(TableView.SelectedCellIndex);
                    // Off-screen rows can still be loaded because of the pre-load margin, so focus
                    // moves to the cell, if there is one, before scrolling begins.
                    if (cell != null)
                    {
                        cell.Selected = true;
                        UGUIUtil.SetSelectedGameObject(cell.gameObject);
                    }
                    TableView.EnsureCellIsVisible(TableView.SelectedCellIndex);
                }
            }
        }
    }
}
