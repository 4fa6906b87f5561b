// Stand-in for the Unity engine API (UnityEngine.UI.BaseMeshEffect), headless; see README.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// Changes the mesh of the Graphic on the same object when that Graphic's geometry is built.
    [ExecuteInEditMode]
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        public Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
        }

        protected override void OnDisable()
        {
            if (graphic != null)
            {
                graphic.SetVerticesDirty();
            }
            base.OnDisable();
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}
