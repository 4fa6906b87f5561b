// Stand-in for the EnhancedScroller asset (EnhancedUI.EnhancedScroller.EnhancedScroller): a small headless scroller that builds its cells from its delegate.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    /// <summary>
    /// ReloadData asks the delegate for the number of cells and, for each, its size and cell view.
    /// The delegate gets its views from GetCellView(prefab), which instantiates the prefab under
    /// the scroll rect's content (or under the scroller), so every cell exists as a child object.
    /// Nothing is virtualised: all cells stay active until the next ReloadData.
    /// </summary>
    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType
        {
            linear
        }

        private readonly List<EnhancedScrollerCellView> activeCellViews = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate { get; set; }

        public ScrollRect ScrollRect
        {
            get { return GetComponent<ScrollRect>(); }
        }

        public void ReloadData()
        {
            for (int i = 0; i < activeCellViews.Count; i++)
            {
                if (activeCellViews[i] != null)
                {
                    activeCellViews[i].active = false;
                    Destroy(activeCellViews[i].gameObject);
                }
            }
            activeCellViews.Clear();

            if (Delegate == null)
            {
                return;
            }

            int count = Delegate.GetNumberOfCells(this);
            for (int dataIndex = 0; dataIndex < count; dataIndex++)
            {
                // The size only places the cell in a real scroller; it is asked for as there.
                Delegate.GetCellViewSize(this, dataIndex);
                EnhancedScrollerCellView cellView = Delegate.GetCellView(this, dataIndex, dataIndex);
                if (cellView == null)
                {
                    continue;
                }
                cellView.dataIndex = dataIndex;
                cellView.cellIndex = dataIndex;
                cellView.active = true;
                activeCellViews.Add(cellView);
            }
        }

        public void RefreshActiveCellViews()
        {
            for (int i = 0; i < activeCellViews.Count; i++)
            {
                if (activeCellViews[i] != null)
                {
                    activeCellViews[i].RefreshCellView();
                }
            }
        }

        /// <summary>
        /// Instantiates the prefab's object under the content and answers its cell view.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            Transform content = transform;
            ScrollRect scrollRect = ScrollRect;
            if (scrollRect != null && scrollRect.content != null)
            {
                content = scrollRect.content;
            }
            GameObject go = Instantiate(cellPrefab.gameObject);
            go.name = cellPrefab.gameObject.name;
            go.transform.SetParent(content, false);
            go.SetActive(true);
            return go.GetComponent<EnhancedScrollerCellView>();
        }

        /// <summary>
        /// Scrolls to the cell of dataIndex. Headless: nothing moves, and jumpComplete is called at
        /// once.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset, float cellOffset, bool useSpacing, TweenType tweenType, float tweenTime, Action jumpComplete = null)
        {
            if (jumpComplete != null)
            {
                jumpComplete();
            }
        }
    }
}
