/*
 * Tells which way a ScrollRect scrolls: Vertical or Horizontal when only that axis is enabled,
 * otherwise Both.
 */
using UnityEngine.UI;

namespace FENRIREX
{
    public static class ScrollRectExtensions
    {
        public static ScrollRectDirection GetDirection(this ScrollRect scrollRect)
        {
            if (scrollRect.vertical && !scrollRect.horizontal)
            {
                return ScrollRectDirection.Vertical;
            }
            if (scrollRect.horizontal && !scrollRect.vertical)
            {
                return ScrollRectDirection.Horizontal;
            }
            return ScrollRectDirection.Both;
        }
    }
}
