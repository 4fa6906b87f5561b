/*
 * Data source and delegate of a TSTableView: it tells the table how many rows there are, hands
 * out the cell and the size of each row, and hears about selection changes and about rows moved
 * by an infinite list. Rows are defaultCellSize unless a subclass says otherwise; the
 * notifications do nothing unless a subclass overrides them.
 */
using UnityEngine;

namespace FENRIREX
{
    public abstract class TSTableViewHandler : MonoBehaviour
    {
        public Vector2 defaultCellSize;

        public abstract uint GetNumberOfRows(TSTableView tableView);

        public abstract TSTableViewCell GetCellForRowAtIndex(TSTableView tableView, int index);

        public virtual Vector2 GetSizeForRowAtIndex(TSTableView tableView, int index)
        {
            return defaultCellSize;
        }

        public virtual void InfiniteListReorderIndex(TSTableView tableView, int fromIndex, int toIndex)
        {
        }

        public virtual void WillSelectCellAtIndex(TSTableView tableView, int index)
        {
        }

        public virtual void DidSelectCellAtIndex(TSTableView tableView, int index)
        {
        }

        public virtual void WillDeselectCellAtIndex(TSTableView tableView, int index)
        {
        }

        public virtual void DidDeselectCellAtIndex(TSTableView tableView, int index)
        {
        }
    }
}
