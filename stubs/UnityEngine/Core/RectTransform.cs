// Stand-in for the Unity engine API (UnityEngine.RectTransform), headless; see README.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        internal Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        internal Vector2 pivotValue = new Vector2(0.5f, 0.5f);
        internal Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        internal RectTransform()
        {
        }

        private Rect ParentRect
        {
            get
            {
                RectTransform p = parentTransform as RectTransform;
                if (p == null)
                {
                    return new Rect(0f, 0f, 0f, 0f);
                }
                return p.rect;
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return new Vector2(
                    pr.x + Mathf.LerpUnclamped(anchorMinValue.x, anchorMaxValue.x, pivotValue.x) * pr.width,
                    pr.y + Mathf.LerpUnclamped(anchorMinValue.y, anchorMaxValue.y, pivotValue.y) * pr.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 a = AnchorReference;
                return new Vector2(localPositionValue.x - a.x, localPositionValue.y - a.y);
            }
            set
            {
                Vector2 a = AnchorReference;
                localPosition = new Vector3(value.x + a.x, value.y + a.y, localPositionValue.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, localPositionValue.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                localPosition = new Vector3(localPositionValue.x, localPositionValue.y, value.z);
            }
        }

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { KeepPosition(() => anchorMinValue = value); }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { KeepPosition(() => anchorMaxValue = value); }
        }

        public Vector2 pivot
        {
            get { return pivotValue; }
            set { KeepPosition(() => pivotValue = value); }
        }

        private void KeepPosition(System.Action change)
        {
            Vector2 a = anchoredPosition;
            change();
            anchoredPosition = a;
        }

        public Vector2 sizeDelta
        {
            get { return sizeDeltaValue; }
            set
            {
                sizeDeltaValue = value;
                hasChanged = true;
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDeltaValue, pivotValue); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = sizeDeltaValue - offset;
                anchoredPosition = anchoredPosition + Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta = sizeDeltaValue + offset;
                anchoredPosition = anchoredPosition + Vector2.Scale(offset, pivotValue);
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = sizeDeltaValue.x + (anchorMaxValue.x - anchorMinValue.x) * pr.width;
                float h = sizeDeltaValue.y + (anchorMaxValue.y - anchorMinValue.y) * pr.height;
                return new Rect(-pivotValue.x * w, -pivotValue.y * h, w, h);
            }
        }

        /// <summary>
        /// An array that is null or shorter than four throws here, while Unity logs an error and
        /// returns without writing anything; GetWorldCorners goes through this too.
        /// </summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.x, r.y, 0f);
            fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0f);
            fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0f);
            fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Rect pr = ParentRect;
            Vector2 s = sizeDeltaValue;
            if (axis == Axis.Horizontal)
            {
                s.x = size - (anchorMaxValue.x - anchorMinValue.x) * pr.width;
            }
            else
            {
                s.y = size - (anchorMaxValue.y - anchorMinValue.y) * pr.height;
            }
            sizeDelta = s;
        }

        internal void CopyFrom(RectTransform other)
        {
            anchorMinValue = other.anchorMinValue;
            anchorMaxValue = other.anchorMaxValue;
            pivotValue = other.pivotValue;
            sizeDeltaValue = other.sizeDeltaValue;
        }
    }
}
