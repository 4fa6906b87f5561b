/*
 * Rebuilds a UI element's triangle mesh so the element is drawn on top of tinted, shifted copies
 * of itself. Awake counts the copies and fills in missing outline colours. ModifyMesh then reads
 * those cached counts and writes, for each outline, Resolution copies spaced around a circle,
 * followed by the original vertices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace FENRIREX
{
	[Serializable]
	public class Outline
	{
		public Color Color;
		public Color32 ColorNew;
		[Range(1, 32)]
		public int Resolution;
		public float Thickness;
		public Vector3 Offset;
	}

	[AddComponentMenu("UI/Effects/Extensions/Nicest Outline")]
	public class NicestOutline : UnityEngine.UI.BaseMeshEffect
	{
		private const float PiMul2 = 2.0f * Mathf.PI;

		private List<UIVertex> source = new List<UIVertex>();
		private List<UIVertex> result = new List<UIVertex>();
		public bool cacheOutlineOffset = true;
		public List<Outline> Outlines;
		private List<Vector3> cachedOffsets = new List<Vector3>();
		private UIVertex[] storage = new UIVertex[0];
		private int cachedCopyCount = 1;
		private int cachedOutlineCount = 0;

		protected override void Awake()
		{
			base.Awake();
			cachedOffsets.Clear();
			int copy = 1;
			for (int i = 0; i < Outlines.Count; i++)
			{
				copy += Outlines[i].Resolution;
				// An all-zero ColorNew (transparent black) counts as unset and is replaced by
				// Color.
				if (Outlines[i].ColorNew.r == 0 && Outlines[i].ColorNew.g == 0 && Outlines[i].ColorNew.b == 0 && Outlines[i].ColorNew.a == 0)
				{
					Outlines[i].ColorNew = Outlines[i].Color;
				}
			}
			// One copy for the original plus Resolution per outline, so resolutions 4 and 8 give
			// 13. This sizes result in ModifyMesh.
			cachedCopyCount = copy;
			cachedOutlineCount = Outlines.Count;
		}

		private Vector3 CalculateOffset(int resolutionIndex, Outline outline)
		{
			// Uses the middle of each slot, so Resolution 4 gives π/4, 3π/4 and so on, placing the
			// copies at diagonals rather than on the axes.
			float rat = (resolutionIndex + 0.5f) / outline.Resolution * PiMul2;
			return new Vector3(-Mathf.Sin(rat), -Mathf.Cos(rat), 0) * outline.Thickness + outline.Offset;
		}

		public override void ModifyMesh(UnityEngine.UI.VertexHelper vh)
		{
			if (!IsActive())
				return;

			if (cachedOutlineCount != Outlines.Count)
				Awake();

			vh.GetUIVertexStream(source);

			int count = source.Count;

			result.Clear();

			int capacity = count * cachedCopyCount;
			if (capacity != 0)
				result.Capacity = capacity;

			if (storage.Length != count)
				storage = new UIVertex[count];


			// Going from last to first draws later outlines underneath earlier ones. The source is
			// appended last so it stays on top.
			for (int i = cachedOutlineCount - 1; i >= 0; i--)
			{
				Outline outline = Outlines[i];
				for (int j = 0; j < outline.Resolution; j++)
				{
					Vector3 offset = CalculateOffset(j, outline);
					for (int k = 0; k < count; k++)
					{
						UpdateToStorage(ref storage[k], k, offset, outline);
					}
					// UIVertex is a struct, so AddRange copies the values, and storage can be
					// overwritten for the next offset.
					result.AddRange(storage);
				}
			}
			result.AddRange(source);

			vh.Clear();

			vh.AddUIVertexTriangleStream(result);
		}

		private void UpdateToStorage(ref UIVertex curStorage, int k, Vector3 offset, Outline outline)
		{
			curStorage = source[k];
			curStorage.position += offset;
			curStorage.color = outline.ColorNew;
		}
	}

}
