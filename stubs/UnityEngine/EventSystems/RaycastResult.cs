// Stand-in for the Unity engine API (UnityEngine.EventSystems.RaycastResult), headless; see README.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        private GameObject target;

        public GameObject gameObject
        {
            get { return target; }
            set { target = value; }
        }

        /// <summary>
        /// Checks only the target here; Unity also requires the raycaster module.
        /// </summary>
        public bool isValid
        {
            get { return target != null; }
        }

        public void Clear()
        {
            this = default(RaycastResult);
        }

        public override string ToString()
        {
            return "Name: " + (target == null ? "" : target.name);
        }
    }
}
