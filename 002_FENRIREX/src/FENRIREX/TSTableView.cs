/*
 * Shows a scrolling list of rows supplied by a TSTableViewHandler, keeping cell objects only for
 * rows near the viewport and recycling the rest through queues keyed by cell identifier.
 * ReloadData asks the handler for the row count and sizes, stores every row's offset in
 * allCellPositions and loads the rows in view. Update then watches the content container move,
 * loading and enqueuing cells as their offsets enter or leave the widened view area; in
 * wrap-around mode it also asks the handler to rotate rows. Selection is kept as row indices
 * rather than cell objects, so a recycled cell is re-synced when it is loaded. Selecting through
 * OnCellSelected also scrolls the content with a short coroutine, either just into view or to
 * centerRect.
 */
namespace FENRIREX
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// scrollRect, cellContainer and TableViewHandler must be assigned before ReloadData or a
    /// moving Update. Update reads and writes cellContainer's localPosition with no null check, and
    /// ReloadData is the only method that tests the handler.
    /// </summary>
    public class TSTableView : MonoBehaviour
    {
        /// <summary>
        /// Pairs a loaded cell with the row index it shows. Entries exist only for loaded cells, so
        /// every lookup by row index is a linear scan of activeCells.
        /// </summary>
        private class ActiveCellContainer
        {
            public int index;
            public TSTableViewCell cell;
        }

        /// <summary>
        /// Added after every row's size when offsets are stepped. Both components apply on each
        /// step, so in a vertical list a nonzero x also shifts each later row sideways. The content
        /// size built in ReloadData adds this spacing between rows along the scroll axis.
        /// </summary>
        [Tooltip("Padding between cells")]
        [SerializeField]
        private Vector3 cellSpacing = Vector3.zero;
        /// <summary>
        /// Starts with an empty handler so it can be invoked with no subscribers. Update raises it
        /// only on frames where at least one cell was loaded or enqueued.
        /// </summary>
        public event Action OnVisibleCellsChanged = () => { };

        private RectTransform tableViewRect;
        public RectTransform TableViewRect
        {
            get
            {
                if (tableViewRect == null)
                {
                    tableViewRect = GetComponent<RectTransform>();
                }

                return tableViewRect;
            }
        }

        [Tooltip("Unity Scroll View object")]
        [SerializeField]
        public ScrollRect scrollRect;
        private RectTransform scrollRectTransform;
        /// <summary>
        /// Cached on first read. Update reads the backing field scrollRectTransform directly, so
        /// this property must have been read once beforehand, which IsPositionInView does during
        /// ReloadData.
        /// </summary>
        private RectTransform ScrollRectTransform
        {
            get
            {
                if (scrollRectTransform == null)
                {
                    scrollRectTransform = scrollRect.GetComponent<RectTransform>();
                }

                return scrollRectTransform;
            }
        }

        [Tooltip("Cells will be created as childs of this gameObject")]
        [SerializeField]
        public RectTransform cellContainer;

        /// <summary>
        /// When false, SelectCell clears the previous selection first. When true, selecting an
        /// index that is already selected deselects it instead.
        /// </summary>
        [Tooltip("NOT SUPPORTED FOR UGUI. Can multiple cells be selected at the same time?")]
        [ReadOnly]
        [SerializeField]
        private bool allowMultipleSelection = false;

        /// <summary>
        /// Enables the wrap-around checks in Update, which have the handler rotate its rows when
        /// the content scrolls past either end.
        /// </summary>
        [SerializeField]
        private bool useInfiniteList = false;

        /// <summary>
        /// When set, EnsureCellIsVisible always hands off to MoveCellToCenter, which scrolls only
        /// horizontal lists and needs centerRect assigned.
        /// </summary>
        [SerializeField]
        private bool moveCellToCenter = false;

        [SerializeField]
        private RectTransform centerRect = null;

        private TSTableViewHandler tableViewHandler;

        /// <summary>
        /// Supplies the rows, sizes and cells of this table view and receives its selection callbacks.
        /// </summary>
        public TSTableViewHandler TableViewHandler
        {
            get
            {
                return tableViewHandler;
            }
            set
            {
                tableViewHandler = value;
            }
        }

        private TSTableViewNavigation navigation;
        public TSTableViewNavigation Navigation
        {
            get
            {
                if (navigation == null)
                {
                    navigation = GetComponent<TSTableViewNavigation>();
                }

                return navigation;
            }
        }

        /* This list maps the cell indices to the actual cells that are created/loaded in.
           Only visible cells will have cells created for them. The rest will have null.
           This list is used to figure out what cells are currently visible, as the list
           contains all of the possible indices and all cells that should be visible.
           Check GetCellAtIndex to get the actual cell instance. Not every index in this
           list will have a cell instances in real-time. */
        private List<ActiveCellContainer> activeCells = new List<ActiveCellContainer>();

        /* The name of the cell to dictionary of data objects containing all of the unused cells. */
        private Dictionary<string, List<TSTableViewCell>> cellQueue = new Dictionary<string, List<TSTableViewCell>>();

        /* This is a lookup table containing all of the content offsets for each index. */
        private List<Vector3> allCellPositions = new List<Vector3>();

        /// <summary>
        /// Start point of the current scroll animation. It is captured only when no animation is
        /// running, so retargeting mid-animation eases from the first start point, not from the
        /// current position.
        /// </summary>
        private Vector3 animatedCellMoveStartingPos = Vector3.zero;

        /// <summary>
        /// Accumulated shift of row 0's offset from wrap-around reordering. Each rotation adds or
        /// subtracts the distance between the first two rows, and the offset rebuild starts from
        /// this value.
        /// </summary>
        private Vector3 infiniteOffset = Vector3.zero;

        /// <summary>
        /// Update compares cellContainer's current position with this value and does nothing on
        /// frames where the two are equal.
        /// </summary>
        private Vector3 oldPosition = Vector3.zero;

        /// <summary>
        /// Returns a copy, so editing the returned list does not change the selection.
        /// </summary>
        public List<int> SelectedCellIndices
        {
            get
            {
                return new List<int>(selectedCells);
            }
        }

        /// <summary>
        /// With single selection this is the only selected row. An empty selection gives -1.
        /// </summary>
        public int SelectedCellIndex
        {
            get
            {
                if (selectedCells.Count > 0)
                {
                    return selectedCells[0];
                }

                return -1;
            }
        }

        /// <summary>
        /// Holds row indices rather than cells, so the selection survives recycling.
        /// LoadCellForIndex copies membership onto each cell it loads.
        /// </summary>
        private List<int> selectedCells = new List<int>();

        /// <summary>
        /// Updates all layout and order of cells. Only cells in the visible region are created.
        /// </summary>
        public void ReloadData()
        {
            if (tableViewHandler == null)
            {
                FENRIREXDebug.LogWarning("TSTableView::ReloadData called without TableViewHandler!", this);
                return;
            }

            // Accumulates the content size. Along the scroll axis it sums row sizes and the spacing
            // between them; across the axis it keeps the last row's size. For example, vertical
            // rows of 100x40 and 100x60 with zero spacing give (100, 100).
            Vector2 maxCellSize = Vector2.zero;

            // We will store calculated cell offsets in this variable.
            Vector3 cellPosition = Vector3.zero;

            ScrollRectDirection scrollDirection = scrollRect.GetDirection();

            // Clear all cells. Recreate them all.
            allCellPositions.Clear();
            infiniteOffset = Vector3.zero;
            List<TSTableViewCell> activeCellsCopy = new List<TSTableViewCell>(activeCells.Count);
            for (int i = 0; i < activeCells.Count; i++)
            {
                // We use a copy list, because EnqueueCell modifies it inside the ReloadData() loop.
                activeCellsCopy.Add(activeCells[i].cell);
            }
            foreach (TSTableViewCell cell in activeCellsCopy)
            {
                this.EnqueueCell(cell);
            }

            // allCellPositions was emptied just above, so DeselectCell returns early for every
            // index here and the handler gets no deselect callbacks. The Clear at the end of
            // DeselectAllCells is what empties the selection.
            DeselectAllCells();

            // Table view data source methods.
            uint numberOfRow = tableViewHandler.GetNumberOfRows(this);

            // Get data about the table view from the data source.
            for (int i = 0; i < numberOfRow; i++)
            {
                // Get the size of the cell from the data source.
                Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, i);
                
                // Is this position on-screen? Add the cell.
                if (IsPositionInView(cellPosition, i))
                {
                    // Row 0 starts at offset zero. In this pass the content is treated as
                    // unscrolled, because the raw offset is tested without adding the container
                    // position.
                    LoadCellForIndex(i, cellPosition);
                }

                // Add this cell position to our list of all cell positions.
                allCellPositions.Add(cellPosition);

                // Determine the new cell offset in the container.
                if (scrollDirection == ScrollRectDirection.Vertical)
                {
                    // Vertical rows stack downward. With heights 40 and 60 and zero spacing, rows
                    // sit at y 0, -40 and -100. For a direction that is neither vertical nor
                    // horizontal, neither branch runs, so every row stays at zero and maxCellSize
                    // stays zero.
                    cellPosition -= new Vector3(0.0f, cellSize.y, 0.0f) + cellSpacing;
                    maxCellSize = new Vector2(cellSize.x, maxCellSize.y + cellSize.y + (i > 0 ? cellSpacing.y : 0.0f));
                }
                else if (scrollDirection == ScrollRectDirection.Horizontal)
                {
                    // Horizontal rows run rightward. With widths 80, 80 and 80, rows sit at x 0,
                    // 80 and 160.
                    cellPosition += new Vector3(cellSize.x, 0.0f, 0.0f) + cellSpacing;
                    maxCellSize = new Vector2(maxCellSize.x + cellSize.x + (i > 0 ? cellSpacing.x : 0.0f), cellSize.y);
                }
            }

            // Scroll Rect: Ensure we're at the top, because that's the default behaviour.
            if (scrollDirection == ScrollRectDirection.Vertical || scrollDirection == ScrollRectDirection.Both)
            {
                // A vertical normalized position of 1 is the top of a ScrollRect. For Both, only
                // this branch runs because this condition already matches.
                scrollRect.verticalNormalizedPosition = 1.0f;
            }
            else if (scrollDirection == ScrollRectDirection.Horizontal || scrollDirection == ScrollRectDirection.Both)
            {
                scrollRect.horizontalNormalizedPosition = 0.0f;
            }
            oldPosition = scrollRect.transform.localPosition;

            // Update the content container size (used to scroll content).
            UpdateRectSize(cellContainer, maxCellSize);
            // Resets the content to its local origin, which Update then treats as the scroll
            // position it adds to each stored offset.
            cellContainer.localPosition = Vector2.zero;
        }

        /// <summary>
        /// Returns the index for a given TSTableViewCell in the data source.
        /// </summary>
        public int GetIndexForCell(TSTableViewCell cell)
        {
            // Scans loaded cells only. A cell sitting in the reuse queue, or one not from this
            // table, gives -1.
            for (int i = 0; i < activeCells.Count; i++)
            {
                if (activeCells[i].cell == cell)
                {
                    return activeCells[i].index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Places whatever cell the handler returns at the given content offset, sizes it, re-syncs
        /// its selection and registers it in activeCells. It does not look for an existing entry
        /// for the index, so callers either enqueue everything first or check GetCellAtIndex
        /// beforehand.
        /// </summary>
        private void LoadCellForIndex(int index, Vector3 cellPosition)
        {
            // Ask the data source for an initial version of the cell, that may need to be configured after the call.
            TSTableViewCell cell = tableViewHandler.GetCellForRowAtIndex(this, index);
            // A null cell leaves the row unregistered. Update will therefore ask the handler again
            // on every moving frame while the row is in view.
            if (cell == null)
            {
                FENRIREXDebug.LogError("TSTableView::ReloadData received null for CellForRowAtIndex, for index " + index, this);
                return;
            }

            // EnqueueCell deactivates cells, so a reused cell must be switched back on here.
            cell.gameObject.SetActive(true);

            // Get the size of the cell from the data source.
            Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, index);
            
            // Set the cell to the correct offset and update its size.
            cell.transform.localPosition = cellPosition;

            // Sync the selection up with the cell, incase we've just recycled it.
            cell.Selected = selectedCells.Contains(index);

            // Update its rect transform.
            UpdateRectSize(cell.CellRectTransform, cellSize);

            // Check that the gameobject is set as selected (because this is UGUI!)
            if (!UGUIUtil.IsSelected(cell.gameObject))
            {
                // Only rows in the selection get their cell pushed to UGUIUtil as the selected
                // object. A loaded unselected cell is left as it is.
                if (selectedCells.Contains(index))
                {
                    UGUIUtil.SetSelectedGameObject(cell.gameObject); // Update the selection.
                }
            }

            // Add it to the list of currently active cells.
            activeCells.Add(new ActiveCellContainer()
            {
                index = index,
                cell  = cell
            });
        }

        /// <summary>
        /// sizeDelta equals the rect's size only when the anchors coincide. Along a stretched axis,
        /// sizeDelta is an offset from the anchored span, so that component is set to zero to make
        /// the rect fill the span exactly. For example, anchors (0,0.5) to (1,0.5) with size
        /// (300,40) stretch x only, so sizeDelta becomes (0,40).
        /// </summary>
        private void UpdateRectSize(RectTransform rect, Vector2 newSize)
        {
            Vector2 screenDistributionMin = rect.anchorMin;
            Vector2 screenDistributionMax = rect.anchorMax;

            // Check if we're using anchors for calculating the cell size or not.
            if (screenDistributionMin == screenDistributionMax)
            {
                // We're NOT using anchors, so we can just apply the calculated size to the rect size.
                rect.sizeDelta = newSize;
            }
            else
            {
                // We're using anchors, so we need to ensure we're not providing a size to a portion of the screen.
                Vector2 newDynamicSize = newSize;
                if (screenDistributionMin.x != screenDistributionMax.x)
                {
                    newDynamicSize.x = 0.0f;
                }
                if (screenDistributionMin.y != screenDistributionMax.y)
                {
                    newDynamicSize.y = 0.0f;
                }

                rect.sizeDelta = newDynamicSize;
            }
        }

        /// <summary>
        /// Tests a row offset against the viewport size widened along the scroll axis. Vertically
        /// it allows two row heights above and two below. Horizontally it allows four row widths on
        /// each side. Across the axis the offset must lie within the viewport's own size. For
        /// example, a vertical viewport 500 high with a 50-high row accepts -600 &lt; y &lt;= 100
        /// and 0 &lt;= x &lt; width. The handler's size is queried on every call.
        /// </summary>
        private bool IsPositionInView(Vector3 position, int index)
        {
            // Use 2x the screen size. This will pre-load cells before they're about to come into view.
            float edgeMultiplier = 2.0f;

            // Values for vertical (default).
            float xmin = 0.0f;
            float xmax = ScrollRectTransform.rect.width;
            float ymax = 0.0f;
            float ymin = -ScrollRectTransform.rect.height;

            // Values for horizontal.
            ScrollRectDirection scrollDirection = scrollRect.GetDirection();
            Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, index);
            if (scrollDirection == ScrollRectDirection.Vertical) // Vertical
            {
                ymax = cellSize.y * edgeMultiplier;
                ymin = -ScrollRectTransform.rect.height - cellSize.y * edgeMultiplier;
            }
            else if (scrollDirection == ScrollRectDirection.Horizontal) // Horizontal
            {
                xmin = 2.0f * -cellSize.x * edgeMultiplier;
                xmax = ScrollRectTransform.rect.width + 2.0f * cellSize.x * edgeMultiplier;
            }

            // Check if we fall outside of our min-max values in our rect.
            return position.x < xmax && position.x >= xmin && position.y <= ymax && position.y > ymin;
        }

        /// <summary>
        /// Dequeues a table view cell for a specfic index. If there isn't a cell that matches
        /// the identifier in our cell queue, a new instance will be created.
        /// </summary>
        public TSTableViewCell DequeueCellWithPrefab(TSTableViewCell cellPrefab, int index)
        {
            // Reuses the front cell from the queue for the prefab's CellIdentifier, otherwise
            // instantiates the prefab. The returned cell is not yet in activeCells; it is tracked
            // only after LoadCellForIndex registers whatever the handler returns.
            string cellIdentifier = cellPrefab.CellIdentifier;

            // Check if there are no reusable cells in the current cell queue with the item identifier.
            if (!cellQueue.ContainsKey(cellIdentifier) || cellQueue[cellIdentifier].Count == 0)
            {
                // Create the mapping between the item identifier and the cell queue list if none exists.
                if (!cellQueue.ContainsKey(cellIdentifier))
                {
                    // The empty list is filled later by EnqueueCell when a cell of this identifier
                    // is recycled.
                    cellQueue.Add(cellPrefab.CellIdentifier, new List<TSTableViewCell>());
                }

                TSTableViewCell tableViewCell = UnityEngine.Object.Instantiate<TSTableViewCell>(cellPrefab);
                // SetParent keeps the world transform by default, so the local position, rotation
                // and scale are reset afterwards.
                tableViewCell.transform.SetParent(cellContainer);
                tableViewCell.transform.localPosition = Vector3.zero;
                tableViewCell.transform.localRotation = Quaternion.identity;
                tableViewCell.transform.localScale = Vector3.one;
                tableViewCell.CellIndex = index;

                return tableViewCell;
            }

            // At this point we know the cell queue has atleast one table view cell available for reuse,
            // so we simply dequeue it.
            TSTableViewCell dequeuedCell = cellQueue[cellIdentifier][0];
            // Taking from the front reuses cells in the order they were enqueued.
            cellQueue[cellIdentifier].RemoveAt(0);

            // A reused cell is still inactive and keeps its old position and Selected state until
            // LoadCellForIndex updates them.
            dequeuedCell.CellIndex = index;

            return dequeuedCell;
        }

        /// <summary>
        /// Typed form of the method above. It leaves creating the queue list to EnqueueCell.
        /// </summary>
        public T DequeueCellWithPrefab<T>(T cellPrefab, int index) where T : TSTableViewCell
        {
            string cellIdentifier = cellPrefab.CellIdentifier;

            // Check if there are no reusable cells in the current cell queue with the item identifier.
            if (!cellQueue.ContainsKey(cellIdentifier) || cellQueue[cellIdentifier].Count == 0)
            {
                T tableViewCell = UnityEngine.Object.Instantiate<T>(cellPrefab);
                tableViewCell.transform.SetParent(cellContainer);
                tableViewCell.transform.localPosition = Vector3.zero;
                tableViewCell.transform.localRotation = Quaternion.identity;
                tableViewCell.transform.localScale = Vector3.one;
                tableViewCell.CellIndex = index;

                return tableViewCell;
            }

            // At this point we know the cell queue has atleast one table view cell available for reuse,
            // so we simply dequeue it.
            T dequeuedCell = cellQueue[cellIdentifier][0] as T;
            cellQueue[cellIdentifier].RemoveAt(0);

            dequeuedCell.CellIndex = index;

            return dequeuedCell;
        }

        /// <summary>
        /// Called from Update when the content scrolls past its start. The handler moves its last
        /// row's data to the front, row 0's offset moves back one step, every loaded cell is
        /// enqueued, and all offsets are rebuilt from infiniteOffset with visible rows reloaded.
        /// This needs at least two laid-out rows, because it reads allCellPositions[1]. For
        /// example, with 50-high vertical rows and zero spacing, the step is (0,-50), so
        /// infiniteOffset goes from 0 to (0,50).
        /// </summary>
        private void ReorderLastToFirst()
        {
            // Move last to first. First's contentIndex becomes (last contentIndex - 1).
            // Last's contentIndex becomes 0.
            int first = 0;
            int last = allCellPositions.Count - 1;

            // Reorder data in the dataSource.
            tableViewHandler.InfiniteListReorderIndex(this, last, first);

            // Save the infinite offset so we can use it throughout the reordering process to
            // calculate correct positions.
            infiniteOffset -= allCellPositions[1] - allCellPositions[0];

            /*
                Now, since we've moved the first element to the end, it's down to 1 element.
                Which means if we're trailing behind, we're back to the end of the element by 1.
                We need to recalculate the item positions and apply the new content size, which will
                be increased by an item.
             */

            // We need to re-layout all the cells. Enqueue them all.
            for (int i = 0; activeCells.Count > 0; i++)
            {
                // Each EnqueueCell removes entry 0 of activeCells, so the loop runs until none
                // remain.
                EnqueueCell(activeCells[0].cell);
            }

            // Get data about the table view from the data source.
            Vector3 cellPosition = infiniteOffset;

            // Clear all cells. Recreate them all.
            allCellPositions.Clear();

            ScrollRectDirection scrollDirection = scrollRect.GetDirection();

            uint numberOfRow = tableViewHandler.GetNumberOfRows(this);
            for (int i = 0; i < numberOfRow; i++)
            {
                // Is this position on-screen? Add the cell.
                if (IsPositionInView(cellPosition, i))
                {
                    LoadCellForIndex(i, cellPosition);
                }

                // Get the size of the cell from the data source.
                Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, i);

                // Add this cell position to our list of all cell positions.
                allCellPositions.Add(cellPosition);

                // Determine the new cell offset in the container.
                if (scrollDirection == ScrollRectDirection.Vertical)
                {
                    // Uses the same stepping as ReloadData. Unlike ReloadData, this rebuild leaves
                    // cellContainer's size unchanged.
                    cellPosition -= new Vector3(0.0f, cellSize.y, 0.0f) + cellSpacing;
                }
                else if (scrollDirection == ScrollRectDirection.Horizontal)
                {
                    cellPosition += new Vector3(cellSize.x, 0.0f, 0.0f) + cellSpacing;
                }
            }
        }

        /// <summary>
        /// Mirror of ReorderLastToFirst, called when the content's far end enters the viewport. The
        /// handler moves its first row's data to the back, and row 0's offset moves forward one
        /// step. With 50-high vertical rows, infiniteOffset goes from 0 to (0,-50). Like its
        /// mirror, it needs at least two rows.
        /// </summary>
        private void ReorderFirstToLast()
        {
            // Move first to last. First's contentIndex becomes (last contentIndex + 1).
            // Last's contentIndex becomes 0.
            int first = 0;
            int last = allCellPositions.Count - 1;

            // Reorder data in the dataSource.
            tableViewHandler.InfiniteListReorderIndex(this, first, last);

            // Save the infinite offset so we can use it throughout the reordering process to
            // calculate correct positions.
            infiniteOffset += allCellPositions[1] - allCellPositions[0];

            /*
                Now, since we've moved the last element to the start, it's up to 1 element.
                Which means if we're trailing behind, we're going to be back to the start by 1 element.
                We need to recalculate the item positions and apply the new content size, which will
                be decreased by an item.
             */

            // We need to re-layout all the cells. Enqueue them all.
            for (var i = 0; activeCells.Count > 0; i++)
            {
                EnqueueCell(activeCells[0].cell);
            }

            // Get data about the table view from the data source.
            Vector3 cellPosition = infiniteOffset;

            // Clear all cells. Recreate them all.
            allCellPositions.Clear();

            ScrollRectDirection scrollDirection = scrollRect.GetDirection();

            uint numberOfRow = tableViewHandler.GetNumberOfRows(this);
            for (int i = 0; i < numberOfRow; i++)
            {
                // Is this position on-screen? Add the cell.
                if (IsPositionInView(cellPosition, i))
                {
                    LoadCellForIndex(i, cellPosition);
                }

                // Get the size of the cell from the data source.
                Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, i);

                // Add this cell position to our list of all cell positions.
                allCellPositions.Add(cellPosition);

                // Determine the new cell offset in the container.
                if (scrollDirection == ScrollRectDirection.Vertical)
                {
                    cellPosition -= new Vector3(0.0f, cellSize.y, 0.0f) + cellSpacing;
                }
                else if (scrollDirection == ScrollRectDirection.Horizontal)
                {
                    cellPosition += new Vector3(cellSize.x, 0.0f, 0.0f) + cellSpacing;
                }
            }
        }

        /// <summary>
        /// Runs only on frames where the content has moved since the last pass. The wrap-around
        /// checks come first because a reorder rebuilds allCellPositions and the loaded cells that
        /// the visibility pass then walks.
        /// </summary>
        void Update()
        {
            Vector3 diff = cellContainer.transform.localPosition - oldPosition;
            if (diff.sqrMagnitude == 0)
            {
                return;
            }

            /* Check if we should move the first or last element to the opposite side,
               depending on the current scroll direction. This will effectively create 
               an infinite iteration, so we scroll infinitely between first and last
               element. */
            if (useInfiniteList)
            {
                Vector2 positionInInfiniteList = cellContainer.transform.localPosition;
                Vector2 cellContainerRectSize = new Vector2(cellContainer.rect.width, cellContainer.rect.height);
                Vector2 scrollRectSize = new Vector2(scrollRectTransform.rect.width, scrollRectTransform.rect.height);

                ScrollRectDirection scrollDirection = scrollRect.GetDirection();
                if (scrollDirection == ScrollRectDirection.Horizontal)
                {
                    // Thresholds for a horizontal list. Content moved right of its start, allowing
                    // for the offset, rotates the last row to the front. Content whose right end
                    // has entered the viewport rotates the first row to the back. For example,
                    // with a 400 viewport, 1000 content and zero offset, these fire at x > 0 and x
                    // < -600.
                    if (positionInInfiniteList.x + infiniteOffset.x > 0.0f)
                    {
                        ReorderLastToFirst();
                    }

                    if (positionInInfiniteList.x < scrollRectSize.x - cellContainerRectSize.x - infiniteOffset.x)
                    {
                        ReorderFirstToLast();
                    }
                }
                else if (scrollDirection == ScrollRectDirection.Vertical)
                {
                    // Vertical thresholds mirror the horizontal ones with y inverted. For example,
                    // with a 500 viewport, 1200 content and zero offset, they fire at y < 0 and y
                    // > 700.
                    if (positionInInfiniteList.y + infiniteOffset.y < 0.0f)
                    {
                        ReorderLastToFirst();
                    }

                    if (positionInInfiniteList.y > -(scrollRectSize.y - cellContainerRectSize.y) - infiniteOffset.y)
                    {
                        ReorderFirstToLast();
                    }
                }
            }

            // Load or unload cells based on if they're visible.
            bool visibilityHasChanged = false;
            // Every row is tested on each moving frame, so the cost grows with the row count.
            for (int i = 0; i < allCellPositions.Count; i++)
            {
                // Adding the content position gives where the row currently sits once scrolled,
                // which is what IsPositionInView compares against the viewport size.
                Vector3 position = allCellPositions[i] + cellContainer.transform.localPosition;

                bool isInView = IsPositionInView(position, i);
                TSTableViewCell activeCell = GetCellAtIndex(i);

                // Remove cell that's no longer in view.
                if (!isInView && activeCell != null)
                {
                    EnqueueCell(GetCellAtIndex(i));
                    visibilityHasChanged = true;
                }

                // Add cell that's now in view but not loaded yet.
                if (isInView && activeCell == null)
                {
                    // The stored offset is passed unchanged because cells are children of the
                    // container that carries the scroll position.
                    LoadCellForIndex(i, allCellPositions[i]);
                    visibilityHasChanged = true;
                }
            }

            // Trigger OnVisibleCellsChanged event.
            if (visibilityHasChanged && OnVisibleCellsChanged != null)
            {
                OnVisibleCellsChanged();
            }

            // The next frame compares against this position to decide whether to run at all.
            oldPosition = cellContainer.transform.localPosition;
        }

        /// <summary>
        /// Removes the cell's first activeCells entry, files the cell under its identifier and
        /// deactivates it. Its Selected flag is left as it is; LoadCellForIndex resets it on reuse.
        /// </summary>
        private void EnqueueCell(TSTableViewCell cell)
        {
            // Remove cell from active cells.
            for (int i = 0; i < activeCells.Count; i++)
            {
                if (activeCells[i].cell == cell)
                {
                    activeCells.RemoveAt(i);
                    break;
                }
            }

            // Add cell to queue and hide it.
            if (!cellQueue.ContainsKey(cell.CellIdentifier))
            {
                cellQueue.Add(cell.CellIdentifier, new List<TSTableViewCell>());
            }

            cellQueue[cell.CellIdentifier].Add(cell);
            cell.gameObject.SetActive(false);

            // A cell leaving during an animation gets the navigation mode the animation end gives.
            if (isAnimatingCellMovement)
            {
                var nav = new Navigation();
                nav.mode = UnityEngine.UI.Navigation.Mode.Automatic;
                cell.SelectionButton.navigation = nav;
            }
        }

        public List<int> GetSelectedCellIndices()
        {
            return new List<int>(selectedCells);
        }

        /// <summary>
        /// Returns false only for an index outside the laid-out rows, and true even when nothing
        /// changed. In single-select mode, selecting the row that is already selected first
        /// deselects it through DeselectAllCells and then selects it again, so both sets of handler
        /// callbacks fire.
        /// </summary>
        public bool SelectCell(int index)
        {
            if (index < 0 || index >= allCellPositions.Count)
            {
                return false;
            }

            if (!allowMultipleSelection)
            {
                DeselectAllCells();
            }

            if (!selectedCells.Contains(index))
            {
                // The handler hears WillSelect before the index is stored and DidSelect after the
                // cell's OnCellSelect. An unloaded row gets no cell call now and picks up its
                // selection when loaded.
                tableViewHandler.WillSelectCellAtIndex(this, index);
                selectedCells.Add(index);

                TSTableViewCell cell = GetCellAtIndex(index);
                if (cell != null)
                {
                    cell.Selected = true;
                    cell.OnCellSelect();
                }

                tableViewHandler.DidSelectCellAtIndex(this, index);
            }
            else
            {
                if (allowMultipleSelection)
                {
                    DeselectCell(index);
                }
            }

            return true;
        }

        public void DeselectAllCells()
        {
            // Iterates a copy because DeselectCell removes entries from selectedCells.
            foreach (int selectedIndex in new List<int>(selectedCells))
            {
                DeselectCell(selectedIndex);
            }

            selectedCells.Clear();
        }

        public void DeselectCell(int index)
        {
            // Out-of-range indices return silently, and any such index stays in selectedCells.
            if (index < 0 || index >= allCellPositions.Count)
            {
                return;
            }

            if (selectedCells.Contains(index))
            {
                // Mirrors SelectCell's order: WillDeselect, then removal, then the cell's own
                // update, then DidDeselect.
                tableViewHandler.WillDeselectCellAtIndex(this, index);
                selectedCells.Remove(index);

                TSTableViewCell cell = GetCellAtIndex(index);
                if (cell != null)
                {
                    cell.Selected = false;
                    cell.OnCellDeselect();
                }

                tableViewHandler.DidDeselectCellAtIndex(this, index);
            }
        }

        /// <summary>
        /// Builds the viewport rect in content coordinates and the row's rect from its stored
        /// offset and handler size, flipping y so both grow downward. Only an Inside result from
        /// Contains counts as visible. For example, vertical content at y 100 with the scroll rect
        /// at 0 gives a viewport rect from y 100, 500 high; a row at offset -150 and 50 high maps
        /// to y 150.
        /// </summary>
        public bool IsCellVisible(int index)
        {
            if (index >= allCellPositions.Count)
            {
                return false;
            }

            Vector2 cellContainerLocalPos = cellContainer.transform.localPosition;
            Vector2 scrollRectLocalPos = ScrollRectTransform.transform.localPosition;
            Vector3 localContentPos = cellContainerLocalPos - scrollRectLocalPos;
            Rect sr = new Rect(
                    -localContentPos.x,
                    +localContentPos.y, 
                    ScrollRectTransform.rect.width, 
                    ScrollRectTransform.rect.height
                );
            
            Vector3 cellPos = allCellPositions[index];
            Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, index);
            Rect cr = new Rect(
                    cellPos.x,
                    -cellPos.y,
                    cellSize.x,
                    cellSize.y
                );

            RectContainResult result = sr.Contains(cr);
            return result == RectContainResult.Inside;
        }

        /// <summary>
        /// Returns null for any row without a loaded cell, which includes most off-screen rows.
        /// </summary>
        public TSTableViewCell GetCellAtIndex(int index)
        {
            for (int i = 0; i < activeCells.Count; i++)
            {
                if (activeCells[i].index == index)
                {
                    return activeCells[i].cell;
                }
            }

            return null;
        }

        public T GetCellAtIndex<T>(int index) where T : TSTableViewCell
        {
            for (int i = 0; i < activeCells.Count; i++)
            {
                if (activeCells[i].index == index)
                {
                    // The cast throws if the loaded cell is not a T.
                    return (T)activeCells[i].cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks run in this order: centring mode overrides everything; then a fully visible row,
        /// no loaded cells, or the same index OnCellSelected handled last all return without
        /// moving. Otherwise the content animates so that a higher index lands on the far edge and
        /// a lower one on the near edge.
        /// </summary>
        public void EnsureCellIsVisible(int index)
        {
            if (index >= allCellPositions.Count)
            {
                return;
            }

            if (moveCellToCenter)
            {
                MoveCellToCenter(index);
                return;
            }

            if (IsCellVisible(index))
            {
                return;
            }

            if (activeCells.Count == 0)
            {
                return;
            }

            // Sometimes OnCellSelect gets called multiple times, because the UGUI button controls the scroll view. Not our fault :'-)
            if (index == latestCelectedCellIndex)
            {
                return;
            }

            Vector3 newPos = cellContainer.transform.localPosition;
            Vector3 cellPos = allCellPositions[index];
            Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, index);
            Vector2 screenSize = ScrollRectTransform.rect.size;
            // Starts at -1, so the first scroll after startup always treats the target as larger.
            bool newIndexIsLarger = index > latestCelectedCellIndex;

            ScrollRectDirection scrollDirection = scrollRect.GetDirection();

            if (scrollDirection == ScrollRectDirection.Vertical)
            {
                if (newIndexIsLarger)
                {
                    // For example, with a 500 viewport and a row at offset -600 that is 50 high, a
                    // higher index gives content y 150, placing the row at -450 to -500, on the
                    // bottom edge. A lower index gives 600, putting its top at 0.
                    newPos.y = -(screenSize.y + cellPos.y - cellSize.y);
                }
                else
                {
                    newPos.y = -cellPos.y;
                }

                // Stopping a running animation skips its restore step, so cell navigation stays at
                // None until this new run finishes.
                if (animatedCellMoveRoutine != null)
                {
                    StopCoroutine(animatedCellMoveRoutine);
                }
                animatedCellMoveRoutine = StartCoroutine(AnimatedCellMoveRoutine(newPos));

                return;
            }

            if (scrollDirection == ScrollRectDirection.Horizontal)
            {
                if (newIndexIsLarger)
                {
                    // For example, with a 400 viewport and a row at x 900 that is 100 wide, a
                    // higher index gives content x -600, placing the row at 300 to 400. A lower
                    // index gives -900, putting it at 0.
                    newPos.x = -(cellPos.x - screenSize.x + cellSize.x);
                }
                else
                {
                    newPos.x = -cellPos.x;
                }

                if (animatedCellMoveRoutine != null)
                {
                    StopCoroutine(animatedCellMoveRoutine);
                }
                animatedCellMoveRoutine = StartCoroutine(AnimatedCellMoveRoutine(newPos));

                return;
            }

            FENRIREXDebug.Log("TSTableView::EnsureCellIsVisible does not (yet) support custom movement. Only vertical OR horizontal is supported.", isNormal: false);
        }

        /// <summary>
        /// Only horizontal lists move; vertical lists return without scrolling. The shift places
        /// the row's middle on centerRect's x. For example, with the container at -100, a row
        /// offset of 500 and width 80, and centerRect at 200, the content position is 400 and
        /// newPos.x becomes -100 - 40 - 200 = -340, placing the row at 160 to 240. Whole vectors
        /// are subtracted, so y also moves to centerRect.y minus the row's y offset.
        /// </summary>
        public void MoveCellToCenter(int index)
        {
            if (!moveCellToCenter)
            {
                return;
            }

            if (activeCells.Count == 0)
            {
                return;
            }

            Vector3 newPos = cellContainer.transform.localPosition;
            Vector3 cellPos = allCellPositions[index];
            Vector2 cellSize = tableViewHandler.GetSizeForRowAtIndex(this, index);
            Vector2 screenSize = ScrollRectTransform.rect.size;

            ScrollRectDirection scrollDirection = scrollRect.GetDirection();

            if (scrollDirection == ScrollRectDirection.Vertical)
            {
                return;
            }

            if (scrollDirection == ScrollRectDirection.Horizontal)
            {
                Vector3 contentPosition = cellPos + cellContainer.transform.localPosition;

                bool newIndexIsLarger = contentPosition.x > centerRect.transform.localPosition.x;

                Vector3 cellOffset = new Vector3(cellSize.x * 0.5f, 0.0f, 0.0f);

                if (newIndexIsLarger)
                {
                    newPos = cellContainer.transform.localPosition - cellOffset - (contentPosition - centerRect.transform.localPosition);
                }
                else
                {
                    newPos = cellContainer.transform.localPosition - (contentPosition - centerRect.transform.localPosition) - cellOffset;
                }

                if (animatedCellMoveRoutine != null)
                {
                    StopCoroutine(animatedCellMoveRoutine);
                }
                animatedCellMoveRoutine = StartCoroutine(AnimatedCellMoveRoutine(newPos));

                return;
            }

            FENRIREXDebug.Log("TSTableView::EnsureCellIsVisible does not (yet) support custom movement. Only vertical OR horizontal is supported.", isNormal: false);
        }

        private bool isAnimatingCellMovement = false;
        private Coroutine animatedCellMoveRoutine = null;
        /// <summary>
        /// Eases the content to the target over 0.2 seconds of frame time, then snaps to it.
        /// Navigation on the buttons of loaded cells is set to None for the run.
        /// </summary>
        private IEnumerator AnimatedCellMoveRoutine(Vector3 newCellPos)
        {
            // Keeps the first start point when an animation is retargeted, because the flag is
            // still set from the run that was stopped.
            if (!isAnimatingCellMovement)
            {
                animatedCellMoveStartingPos = cellContainer.transform.localPosition;
            }

            isAnimatingCellMovement = true;

            /*
             * GAH! 
             * Okay, so problem: We are animating the movement of this scroll view.
             * This means, we're changing the unity navigation, because the scroll
             * view is controlling the buttons, so that the scroll wheel works.
             * As we're animating this, we need to disable touch events, else the
             * animation simply breaks.
             * 
             * We do that by changing the nav mode of the cells temporarily.
             * aka. save the nav mode.
             * Change to no nav mode.
             * Start animating.
             * Restore nav mode.
             */

            var nav = new Navigation();
            nav.mode = UnityEngine.UI.Navigation.Mode.None;
            for (int i = 0; i < activeCells.Count; i++)
            {
                activeCells[i].cell.SelectionButton.navigation = nav;
            }

            // Run Coroutine.
            float duration = 0.2f;
            float elapsedTime = 0.0f;
            while (elapsedTime <= duration)
            {
                // Vector3.Lerp moves the content along a straight line from the start to the target.
                float lerpValue = elapsedTime / duration;
                cellContainer.transform.localPosition = Vector3.Lerp(animatedCellMoveStartingPos, newCellPos, lerpValue);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            // Snaps to the target because the last loop step can fall short of, or pass, the end.
            cellContainer.transform.localPosition = newCellPos;
            isAnimatingCellMovement = false;

            // Reset nav.
            nav.mode = UnityEngine.UI.Navigation.Mode.Automatic;
            // Sets Automatic on whichever cells are loaded at the end, regardless of the mode they
            // had before.
            for (int i = 0; i < activeCells.Count; i++)
            {
                activeCells[i].cell.SelectionButton.navigation = nav;
            }
        }

        private int latestCelectedCellIndex = -1;
        /// <summary>
        /// With no current selection it selects row 0, whichever cell called, and does not scroll.
        /// Otherwise it selects the cell's CellIndex and scrolls to it, and only then records that
        /// index for EnsureCellIsVisible's edge choice. For a direction other than vertical or
        /// horizontal, it logs, then still scrolls to the old selection.
        /// </summary>
        public void OnCellSelected(TSTableViewCell newlySelectedCell)
        {
            // Select if there isn't a currently selected cell.
            if (SelectedCellIndex == -1)
            {
                SelectCell(0);
                return;
            }

            // Calculate the new index.
            int newSelectedCellIndex = newlySelectedCell.CellIndex;
            
            // Select the new cell
            ScrollRectDirection scrollDirection = scrollRect.GetDirection();
            if (scrollDirection == ScrollRectDirection.Vertical)
            {
                SelectCell(newSelectedCellIndex);
            }
            else if (scrollDirection == ScrollRectDirection.Horizontal)
            {
                SelectCell(newSelectedCellIndex);
            }
            else
            {
                FENRIREXDebug.LogError("NOT SUPPORTED");
            }

            // Ensure the cell is visible (i.e. scroll down if it isn't)
            EnsureCellIsVisible(SelectedCellIndex);

            latestCelectedCellIndex = newSelectedCellIndex;
        }
    }
}
