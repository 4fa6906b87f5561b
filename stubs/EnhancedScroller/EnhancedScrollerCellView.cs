// Stand-in for the EnhancedScroller asset (EnhancedUI.EnhancedScroller.EnhancedScrollerCellView): base of a scroller's cell views.
using System;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;

        [NonSerialized]
        public int cellIndex;

        [NonSerialized]
        public int dataIndex;

        [NonSerialized]
        public bool active;

        /// <summary>
        /// Called by EnhancedScroller.RefreshActiveCellViews; subclasses redraw from their data.
        /// </summary>
        public virtual void RefreshCellView()
        {
        }
    }
}
