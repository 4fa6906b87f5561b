/*
 * Mirrors a UI graphic's vertices around the center of its RectTransform, horizontally, vertically
 * or both, during mesh generation. The flags are read only in ModifyMesh, and OnValidate marks the
 * vertices dirty so edits in the Inspector rebuild the mesh.
 */
namespace UnityEngine.UI.Extensions
{
	[RequireComponent (typeof(RectTransform), typeof(Graphic))]
	[DisallowMultipleComponent]
	[AddComponentMenu("UI/Effects/Extensions/Flippable")]
	public class UIFlippable : MonoBehaviour, IMeshModifier
	{
		[SerializeField] bool m_Horizontal = false;
		[SerializeField] bool m_Veritical = false;

		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Veritical; } set { m_Veritical = value; } }

		protected void OnValidate ()
		{
			GetComponent<Graphic>().SetVerticesDirty();
		}

		public void ModifyMesh (VertexHelper verts)
		{
			RectTransform rt = this.transform as RectTransform;
			for (int i = 0; i < verts.currentVertCount; i++) {
				UIVertex vt = new UIVertex();
				verts.PopulateUIVertex(ref vt, i);
				// x + (cx - x)*2 equals 2cx - x, so with a center of 50, x = 80 becomes 20.
				vt.position = new Vector3(m_Horizontal ? (vt.position.x + (rt.rect.center.x-vt.position.x)*2) : vt.position.x,
				                           m_Veritical ? (vt.position.y + (rt.rect.center.y-vt.position.y)*2) : vt.position.y, 
				                           vt.position.z);
				verts.SetUIVertex(vt, i);
			}
		}

		public void ModifyMesh (Mesh mesh)
		{
		}
	}
}
