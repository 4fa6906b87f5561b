// Stand-in for the Unity engine API (UnityEngine.EventSystems.UIBehaviour), headless; see README.
namespace UnityEngine.EventSystems
{
    /// Base of the UI components: the engine's messages as overridable methods.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        public bool IsDestroyed()
        {
            return this == null;
        }
    }
}
