// Stand-in for the Unity engine API (UnityEngine.EventSystems.ExecuteEvents), headless; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// Delivers an event to the enabled components of an object that implement a handler interface.
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (h, e) => h.OnPointerEnter(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerExitHandler> pointerExitHandler
        {
            get { return (h, e) => h.OnPointerExit(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerUpHandler> pointerUpHandler
        {
            get { return (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IPointerClickHandler> pointerClickHandler
        {
            get { return (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return (h, e) => h.OnBeginDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IDragHandler> dragHandler
        {
            get { return (h, e) => h.OnDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IEndDragHandler> endDragHandler
        {
            get { return (h, e) => h.OnEndDrag(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IDropHandler> dropHandler
        {
            get { return (h, e) => h.OnDrop(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<IScrollHandler> scrollHandler
        {
            get { return (h, e) => h.OnScroll(ValidateEventData<PointerEventData>(e)); }
        }

        public static EventFunction<ISelectHandler> selectHandler
        {
            get { return (h, e) => h.OnSelect(e); }
        }

        public static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return (h, e) => h.OnDeselect(e); }
        }

        public static EventFunction<IMoveHandler> moveHandler
        {
            get { return (h, e) => h.OnMove(ValidateEventData<AxisEventData>(e)); }
        }

        public static EventFunction<ISubmitHandler> submitHandler
        {
            get { return (h, e) => h.OnSubmit(e); }
        }

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            // Null data passes through as null here; Unity throws on null data as well as on a
            // wrong type.
            if (result == null && data != null)
            {
                throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            }
            return result;
        }

        /// Calls the function on every active and enabled component of the object implementing T;
        /// answers whether there was any.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// Executes on the first object, from the target up its parents, that can handle T; answers it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> result = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return result;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!(c is T) || c == null)
                {
                    continue;
                }
                Behaviour b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled)
                {
                    continue;
                }
                result.Add((T)(object)c);
            }
            return result;
        }
    }
}
