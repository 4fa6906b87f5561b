// Stand-in for the Unity engine API (UnityEngine.EventSystems.BaseEventData), headless; see README.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }

        public void Reset()
        {
            used = false;
        }

        public GameObject selectedObject
        {
            // A null event system gives null and a no-op setter here; Unity throws.
            get { return eventSystem == null ? null : eventSystem.currentSelectedGameObject; }
            set
            {
                if (eventSystem != null)
                {
                    eventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }
}
