// Stand-in for the Unity engine API (UnityEngine.UI.ScrollRect), headless; see README.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// Holds its content, scroll axes and normalized scroll position (0..1); onValueChanged is
    /// raised when the position changes. No dragging or inertia.
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 position;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { SetPosition(new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y))); }
        }

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { SetPosition(new Vector2(Mathf.Clamp01(value), position.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { SetPosition(new Vector2(position.x, Mathf.Clamp01(value))); }
        }

        /// <summary>
        /// Only this field changes here, content never moves, and the event fires at once. Unity
        /// derives the position from content bounds, moves content, and raises onValueChanged from
        /// LateUpdate.
        /// </summary>
        private void SetPosition(Vector2 value)
        {
            if (position == value)
            {
                return;
            }
            position = value;
            m_OnValueChanged.Invoke(position);
        }
    }
}
