/*
 * Draws an outline around a UI graphic by stamping eight shifted, recolored copies of its mesh
 * behind it. ModifyMesh reads the triangle stream, scales the offset for best-fit text, then calls
 * ApplyShadow once per direction. Each call recolors and shifts one block of vertices and appends
 * an unchanged copy of each, so the original vertices always end up last and draw on top. The
 * properties store settings and mark the graphic's vertices dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
	public sealed class NicerOutline : BaseMeshEffect
	{
		[SerializeField]
		private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		private Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		private bool m_UseGraphicAlpha = true;

		public Color effectColor
		{
			get
			{
				return this.m_EffectColor;
			}
			set
			{
				this.m_EffectColor = value;
				if (base.graphic != null)
				{
					base.graphic.SetVerticesDirty();
				}
			}
		}

		public Vector2 effectDistance
		{
			get
			{
				return this.m_EffectDistance;
			}
			set
			{
				// Each axis is clamped to [-600, 600], and an unchanged value returns early so no
				// rebuild is requested.
				if (value.x > 600f)
				{
					value.x = 600f;
				}
				if (value.x < -600f)
				{
					value.x = -600f;
				}
				if (value.y > 600f)
				{
					value.y = 600f;
				}
				if (value.y < -600f)
				{
					value.y = -600f;
				}
				if (this.m_EffectDistance == value)
				{
					return;
				}
				this.m_EffectDistance = value;
				if (base.graphic != null)
				{
					base.graphic.SetVerticesDirty();
				}
			}
		}

		public bool useGraphicAlpha
		{
			get
			{
				return this.m_UseGraphicAlpha;
			}
			set
			{
				this.m_UseGraphicAlpha = value;
				if (base.graphic != null)
				{
					base.graphic.SetVerticesDirty();
				}
			}
		}

		/// <summary>
		/// For each index in [start, end), this appends a copy of the vertex, then overwrites that
		/// slot with the vertex shifted by (x, y) and given the shadow color. With N input
		/// vertices, the first pass leaves shadows at 0..N-1 and originals at N..2N-1, and the next
		/// pass uses that second block as its range.
		/// </summary>
		private void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			UIVertex vertex;
			int num = verts.Count * 2;
			if (verts.Capacity < num)
			{
				verts.Capacity = num;
			}
			for (int index = start; index < end; ++index)
			{
				vertex = verts[index];
				verts.Add(vertex);
				var pos = vertex.position;
				pos.x += x;
				pos.y += y;
				vertex.position = pos;
				Color32 color2 = color;
				if (this.m_UseGraphicAlpha)
				{
					// Scales the shadow alpha by the source vertex alpha: a shadow alpha of 128 on
					// a vertex with alpha 128 gives 128*128/255 = 64.
					color2.a = (byte)((int)color2.a * (int)verts[index].color.a / 255);
				}
				vertex.color = color2;
				verts[index] = vertex;
			}
		}

		private void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int num = verts.Count * 2;
			if (verts.Capacity < num)
			{
				verts.Capacity = num;
			}
			this.ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!this.IsActive())
			{
				return;
			}
			List<UIVertex> list = new List<UIVertex>();
			vh.GetUIVertexStream(list);
			Text component = base.GetComponent<Text>();
			float num = 1f;
			if (component && component.resizeTextForBestFit)
			{
				// Shrinks the offset for best-fit text: a font sized down to 14 with a max size of
				// 30 gives 14/29, about 0.48.
				num = (float)component.cachedTextGenerator.fontSizeUsedForBestFit / (float)(component.resizeTextMaxSize - 1);
			}
			float x = effectDistance.x * num;
			float y = effectDistance.y * num;
			int start = 0;
			int count = list.Count;
			// The eight passes cover four diagonals, then left/right, then up/down, leaving 9N
			// vertices, with 8N shadows followed by N originals.
			this.ApplyShadow(list, effectColor, start, list.Count, x, y);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, x, -y);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, -x, y);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, -x, -y);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, x, 0f);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, -x, 0f);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, 0f, y);
			start = count;
			count = list.Count;
			this.ApplyShadow(list, effectColor, start, list.Count, 0f, -y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(list);
		}
	}
}
