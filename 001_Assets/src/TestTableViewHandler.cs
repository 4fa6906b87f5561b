/*
 * Fills a TSTableView with rowCount rows of the default size, each cell labelled with its row
 * index.
 */
using FENRIREX;
using UnityEngine;
using UnityEngine.UI;

public class NumberedTSTableViewCell : TSTableViewCell
{
	public Text numberText;
}

public sealed class TestTableViewHandler : TSTableViewHandler
{
    public TSTableView tableView;
    public NumberedTSTableViewCell cellPrefab;
    public uint rowCount;

    /// <summary>
    /// Registers itself as the table's handler and reloads on every enable, so a changed rowCount
    /// shows after re-enabling.
    /// </summary>
    private void OnEnable()
    {
        tableView.TableViewHandler = this;
        tableView.ReloadData();
    }

    public override uint GetNumberOfRows(TSTableView tableView)
    {
    	return rowCount;
    }

    public override TSTableViewCell GetCellForRowAtIndex(TSTableView tableView, int index)
    {
    	// Dequeued cells are relabelled on each request, since a reused cell still shows its old
    	// index.
    	NumberedTSTableViewCell cell = tableView.DequeueCellWithPrefab<NumberedTSTableViewCell>(cellPrefab, index);
        UpdateCell(cell, index);
        return cell;
    }

    public override Vector2 GetSizeForRowAtIndex(TSTableView tableView, int index)
    {
        return defaultCellSize;
    }

    void UpdateCell(NumberedTSTableViewCell cell, int index)
    {
        if (cell.numberText != null)
            cell.numberText.text = index.ToString();
    }

    /// <summary>
    /// Runs the base selection handling, then asks the table to keep the selected row in view.
    /// </summary>
    public override void DidSelectCellAtIndex(TSTableView tableView, int index)
    {
        base.DidSelectCellAtIndex(tableView, index);
        tableView.EnsureCellIsVisible(index);
    }
}
