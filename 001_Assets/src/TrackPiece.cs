/*
 * Builds a track piece's render mesh, collider mesh and fixtures by laying segment meshes from a
 * TrackSegmentSet end to end along local x, then bending each vertex onto the curve with an
 * up-frame matrix taken at its x. The knot list for the current world picks the segment mesh
 * between each pair of knots and supplies vertex colour, speed and acceleration. Enabled pieces
 * register in a static list, which Snap searches for free ends to move onto and link both ways.
 * Linked neighbours supply the end knots and bend vertices past either end. Init must run first,
 * since mesh building reads Nodes, SegmentCount and MeshLength.
 */
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
[RequireComponent(typeof(MeshFilter))]
public class TrackPiece : Piece
{
	[System.Serializable]
	public class WorldSpecificSettings
	{
		[HideInInspector]
		public string Name;
		/// <summary>
		/// Knots are read modulo their count, so a short list repeats along the piece.
		/// </summary>
		public List<TrackSegmentKnot> Knots = new List<TrackSegmentKnot>();
	}

	public static float ColliderResolution = 4.0f;

	//keep a list of all tracks
	public static List<TrackPiece> Pieces = new List<TrackPiece>();

	public Topology.Curve3D Curve;
	public TrackSegmentSet SegmentSet;
	
	public bool StickyOverride;
	public bool rebuildOnEnable;

	public List<WorldSpecificSettings> WorldSettings = new List<WorldSpecificSettings>();
	[Header("Type, Color, Visual Water Speed, Acceleration")]
	public int WorldIndex;
	public bool shouldRebuild = true;

	[HideInInspector]
	public Vector3[] Nodes = new Vector3[2];
	[HideInInspector]
	public TrackPiece[] Neighbors = new TrackPiece[2];
	[System.NonSerialized]
	public int SegmentCount;
	[System.NonSerialized]
	public float MeshLength;

	[SerializeField]
	private MeshFilter meshFilter;
	[SerializeField]
	private MeshCollider meshCollider;
	[SerializeField]
	private MeshRenderer meshRenderer;
	private Mesh filterMesh;
	private Mesh colliderMesh;
	private Mesh cachedColliderMesh;

	private List<Fixture> fixtures = new List<Fixture>();

	//allow the pieces to be moved near each other and snap together
	public static bool EditMode = false;
	public static bool hasPieceSnapping = true;
	public static float SnapDistance = 2.5f;

	public List<TrackSegmentKnot> Knots
	{
		get
		{
			int index = WorldIndex >= WorldSettings.Count ? WorldSettings.Count - 1 : WorldIndex;
			return WorldSettings[index].Knots;
		}
	}

	public TrackSegmentKnot FirstSegmentKnot
	{
		get
		{
			return Knots[0];
		}
	}

	public TrackSegmentKnot LastSegmentKnot
	{
		get
		{
			// Knot at the boundary after the last segment, wrapping the list: SegmentCount 5 with
			// 3 knots reads Knots[2].
			return Knots[SegmentCount % Knots.Count];
		}
	}

	public override void OnEnable()
	{
		base.OnEnable();
		Pieces.Add(this);

		if (rebuildOnEnable)
			Rebuild();
	}

	public override void OnDisable()
	{
		base.OnDisable();
		Pieces.Remove(this);
	}

	public override void Rebuild()
	{
		// When skipped here, IsDirty stays set, so Update keeps retrying in play mode.
		if (!Curve || !SegmentSet || !shouldRebuild) return;

		Init();
		UpdateFilterMesh();
		UpdateColliderMesh();

		// Fixtures are spawned objects, so they are only created while playing.
		if (Application.isPlaying)
			UpdateFixtures();

		IsDirty = false;
	}

	public override void Disconnect()
	{
		for (int i = 0; i < 2; ++i)
		{
			if (Neighbors[i])
			{
				// The neighbour at this piece's start (0) holds this piece at its end (1), hence
				// the opposite index; both the object link and the stored ID are cleared.
				Neighbors[i].Data.Neighbors[1 - i] = string.Empty;
				Neighbors[i].Neighbors[1 - i] = null;
				Neighbors[i].Rebuild();
				Data.Neighbors[i] = string.Empty;
				Neighbors[i] = null;
			}
		}

		// Rebuilt last so its own ends get the closed knots of an unlinked piece.
		Rebuild();
	}

	public override void Snap()
	{
		// Orders pieces by the x-y distance from their end node to this piece's start node; the
		// first with a free end, or one already linked here, becomes the start candidate.
		Pieces.Sort((TrackPiece p1, TrackPiece p2) =>
		{
			Vector3 sv1 = GetSnapVector(p1, true);
			Vector3 sv2 = GetSnapVector(p2, true);
			return sv1.sqrMagnitude.CompareTo(sv2.sqrMagnitude);
		});

		TrackPiece startPiece = null;
		for (var i = 0; i < Pieces.Count; ++i)
		{
			if (Pieces[i].Neighbors[1] == null || Pieces[i].Neighbors[1] == this)
			{
				startPiece = Pieces[i];
				break;
			}
		}

		// Same search for this piece's end against other pieces' start nodes.
		Pieces.Sort((TrackPiece p1, TrackPiece p2) =>
		{
			Vector3 sv1 = GetSnapVector(p1, false);
			Vector3 sv2 = GetSnapVector(p2, false);
			return sv1.sqrMagnitude.CompareTo(sv2.sqrMagnitude);
		});

		TrackPiece endPiece = null;
		for (var i = 0; i < Pieces.Count; ++i)
		{
			if (Pieces[i].Neighbors[0] == null || Pieces[i].Neighbors[0] == this)
			{
				endPiece = Pieces[i];
				break;
			}
		}

		Vector3 startSnap = GetSnapVector(startPiece, true);
		Vector3 endSnap = GetSnapVector(endPiece, false);

		// Both offsets agree within 0.1 units, so moving by one closes both gaps and both links
		// are made.
		if (Vector3.SqrMagnitude(startSnap - endSnap) < 0.01f)
		{
			// A zero vector means no candidate, since GetSnapVector returns zero for null.
			if (startSnap != Vector3.zero && startSnap.sqrMagnitude < SnapDistance * SnapDistance)
			{
				SnapToPiece(startPiece, true);
				SetNeighbor(startPiece, true);
				SetNeighbor(endPiece, false);
			}
			else
			{
				SetNeighbor(null, true);
				SetNeighbor(null, false);
			}
		}
		else if (startSnap != Vector3.zero && startSnap.sqrMagnitude < endSnap.sqrMagnitude)
		{
			if (startSnap.sqrMagnitude < SnapDistance * SnapDistance)
			{
				SnapToPiece(startPiece, true);
				SetNeighbor(startPiece, true);
				SetNeighbor(null, false);
			}
			else
			{
				SetNeighbor(null, true);
				SetNeighbor(null, false);
			}
		}
		else if (endSnap != Vector3.zero && endSnap.sqrMagnitude < SnapDistance * SnapDistance)
		{
			SnapToPiece(endPiece, false);
			SetNeighbor(endPiece, false);
			SetNeighbor(null, true);
		}
		else
		{
			SetNeighbor(null, false);
			if (startSnap != Vector3.zero)
				SetNeighbor(null, true);
		}
	}

	void Awake()
	{
		if (meshFilter == null)
			meshFilter = GetComponent<MeshFilter>();
		if (meshCollider == null)
			meshCollider = GetComponent<MeshCollider>();
		if (meshRenderer == null)
			meshRenderer = GetComponent<MeshRenderer>();

		Init();
	}

	void Init()
	{
		if (!Curve || !SegmentSet) return;

		// A negative x scale mirrors the piece, so the curve ends swap to keep Nodes[0] as the
		// start.
		if (transform.localScale.x < 0)
		{
			Nodes[0] = Curve.EvaluateED(1);
			Nodes[1] = Curve.EvaluateED(0);
		}
		else
		{
			Nodes[0] = Curve.EvaluateED(0);
			Nodes[1] = Curve.EvaluateED(1);
		}

		// Length 11 with segment length 2.5 gives round(4.4) = 4 segments and MeshLength 10; the
		// curve parameter is scaled by MeshLength, so the fixed-size segments stretch or squeeze
		// to fit.
		SegmentCount = Mathf.Max(Mathf.RoundToInt((float)Curve.Length / SegmentSet.SegmentLength), 1);
		MeshLength = SegmentCount * SegmentSet.SegmentLength;
	}

	void Update()
	{
		// In the editor the piece rebuilds every frame; in play only when marked dirty.
		if (!Application.isPlaying)
			Rebuild();
		else if (IsDirty)
			Rebuild();
	}

	/// <summary>
	/// x is distance along the straight mesh; x = −1 with a start neighbour of MeshLength 10
	/// samples that neighbour at 0.9, and x past MeshLength samples the end neighbour from its
	/// start, so the joins bend together.
	/// </summary>
	Matrix4x4 EvaluateUpFrame(double x)
	{
		if (x < 0 && Neighbors[0] != null)
		{
			if (!Neighbors[0].Curve)
			{
				Debug.LogError("Trackpiece has no Curve");
				return Curve.EvaluateUpFrameED(x / MeshLength);
			}
			// Maps the neighbour's local space through world into this piece's local space.
			Matrix4x4 n2l = transform.worldToLocalMatrix * Neighbors[0].transform.localToWorldMatrix;
			return n2l * Neighbors[0].Curve.EvaluateUpFrameED(x / Neighbors[0].MeshLength + 1);
		}
		else if (x > MeshLength && Neighbors[1] != null)
		{
			if (!Neighbors[1].Curve)
			{
				Debug.LogError("Trackpiece has no Curve");
				return Curve.EvaluateUpFrameED(x / MeshLength);
			}
			Matrix4x4 n2l = transform.worldToLocalMatrix * Neighbors[1].transform.localToWorldMatrix;
			return n2l * Neighbors[1].Curve.EvaluateUpFrameED((x - MeshLength) / Neighbors[1].MeshLength);
		}
		else
		{
			return Curve.EvaluateUpFrameED(x / MeshLength);
		}
	}

	/// <summary>
	/// Returns SegmentCount + 2 knots: entry 0 precedes the piece and the last follows it, taken
	/// from neighbours or from a copy marked None. With SegmentCount 4 and knots K0, K1, the inner
	/// entries are K1, K0, K1, K0.
	/// </summary>
	TrackSegmentKnot[] GetKnots()
	{
		int knotCount = SegmentCount + 2;
		TrackSegmentKnot[] KnotHack = new TrackSegmentKnot[knotCount];
		for (var i = 0; i < KnotHack.Length; ++i)
		{
			KnotHack[i] = Knots[i % Knots.Count];
		}

		if (Neighbors[0] != null)
		{
			KnotHack[0] = Neighbors[0].LastSegmentKnot;
		}
		else
		{
			// Copied so setting Type leaves the stored knot unchanged.
			KnotHack[0] = FirstSegmentKnot.Copy();
			KnotHack[0].Type = KnotType.None;
		}

		if (Neighbors[1] != null)
		{
			KnotHack[KnotHack.Length - 1] = Neighbors[1].FirstSegmentKnot;
		}
		else
		{
			KnotHack[KnotHack.Length - 1] = LastSegmentKnot.Copy();
			KnotHack[KnotHack.Length - 1].Type = KnotType.None;
		}
		return KnotHack;
	}

	void UpdateFilterMesh()
	{
		if (filterMesh == null)
		{
			filterMesh = new Mesh();
			filterMesh.name = "Track Mesh";
		}

		TrackSegmentKnot[] KnotHack = GetKnots();
		// With SegmentCount 4 this lays 5 segments without an end neighbour, 4 with one.
		int segmentCount = KnotHack.Length - (Neighbors[1] == null ? 1 : 2);
		Matrix4x4 xformOffset = Matrix4x4.identity;

		int materialCount = SegmentSet.Materials.Length;
		List<CombineInstance> materialCombines = new List<CombineInstance>();
		List<Material> materials = new List<Material>();
		CombineInstance ci = new CombineInstance();
		// One combined mesh per material, from submesh i of every segment; materials with no
		// meshes are skipped so the material list stays aligned with the submeshes.
		for (var i = 0; i < materialCount; ++i)
		{
			List<CombineInstance> subCombines = new List<CombineInstance>();
			for (var j = 0; j < segmentCount; ++j)
			{
				var segmentMesh = SegmentSet.GetSegment(KnotHack[j].Type, KnotHack[j + 1].Type).GetMesh(i);
				if (segmentMesh == null)
					continue;

				var subCombine = ci;
				// Segment j is shifted by (j − 0.5) segment lengths: −1.25 for j = 0 and 3.75 for
				// j = 2 at length 2.5.
				xformOffset.m03 = (j - 0.5f) * SegmentSet.SegmentLength;
				subCombine.mesh = segmentMesh;
				subCombine.subMeshIndex = 0;
				subCombine.transform = xformOffset;
				subCombines.Add(subCombine);
			}

			if (subCombines.Count == 0)
				continue;

			var materialCombine = ci;
			materialCombine.mesh = new Mesh();
			materialCombine.mesh.CombineMeshes(subCombines.ToArray(), true, true);
			materialCombine.subMeshIndex = 0;
			materialCombines.Add(materialCombine);
			materials.Add(SegmentSet.Materials[i]);
		}

		if (materialCombines.Count == 0)
		{
			meshFilter.sharedMesh = null;
			meshRenderer.sharedMaterials = new Material[0];
			return;
		}

		// Per-material meshes become separate submeshes, without transforms since offsets were
		// already applied.
		filterMesh.CombineMeshes(materialCombines.ToArray(), false, false);

		for (var i = 0; i < materialCombines.Count; ++i)
		{
			// Destroy is not allowed outside play mode, so the editor path uses DestroyImmediate.
			if (Application.isPlaying)
				Destroy(materialCombines[i].mesh);
			else
				DestroyImmediate(materialCombines[i].mesh);
		}

		Vector3[] vertices = filterMesh.vertices;
		Vector3[] normals = filterMesh.normals;
		Vector2[] uvs = filterMesh.uv2;
		Color[] colors = new Color[filterMesh.vertexCount];
		Vector4[] tangents = filterMesh.tangents;

		for (var j = 0; j < filterMesh.vertexCount; ++j)
		{
			Matrix4x4 upFrame = EvaluateUpFrame(vertices[j].x);
			// Recovers the segment from x: x = 3.0, length 2.5, fTime 0.3 gives round(1.7 − 0.3) =
			// 1, so colour comes from knot 1 and speed lerps from knot 1 to 2 at 0.3; the clamp
			// keeps index + 1 in range.
			float fIndex = (vertices[j].x / SegmentSet.SegmentLength + 0.5f);
			float fTime = uvs[j].x;
			int index = Mathf.Clamp(Mathf.RoundToInt(fIndex - fTime), 0, segmentCount - 1);
			colors[j] = KnotHack[index].Color;
			uvs[j].x = Mathf.Lerp(KnotHack[index].Speed, KnotHack[index + 1].Speed, fTime);

			// x is zeroed because the up-frame at that x already places the point along the curve;
			// y and z stay as cross-section offsets.
			vertices[j].x = 0;
			vertices[j] = upFrame.MultiplyPoint3x4(vertices[j]);
			normals[j] = upFrame.MultiplyVector(normals[j]);
		}

		filterMesh.vertices = vertices;
		filterMesh.normals = normals;
		filterMesh.uv2 = uvs;
		filterMesh.colors = colors;
		filterMesh.tangents = tangents;
		filterMesh.RecalculateBounds();

		meshFilter.sharedMesh = filterMesh;
		meshRenderer.sharedMaterials = materials.ToArray();
	}

	void UpdateColliderMesh()
	{
		if (colliderMesh == null)
		{
			colliderMesh = new Mesh();
			colliderMesh.name = "Collider Mesh";
		}

		TrackSegmentKnot[] knots = GetKnots();
		// A fallback of one segment applies only if the neighbour array is missing or short.
		int segmentCount = 1;
		if (Neighbors != null && Neighbors.Length >= 2)
			segmentCount = knots.Length - (Neighbors[1] == null ? 1 : 2);
		Matrix4x4 xformOffset = Matrix4x4.identity;
		CombineInstance ci = new CombineInstance();
		List<CombineInstance> materialCombines = new List<CombineInstance>();

		for (var j = 0; j < segmentCount; ++j)
		{
			if (SegmentSet == null)
				break;
			var segmentMesh = SegmentSet.GetSegment(knots[j].Type, knots[j + 1].Type).GetMesh();
			if (segmentMesh == null)
				continue;

			var subCombine = ci;
			xformOffset.m03 = (j - 0.5f) * SegmentSet.SegmentLength;
			subCombine.mesh = segmentMesh;
			subCombine.subMeshIndex = 0;
			subCombine.transform = xformOffset;
			materialCombines.Add(subCombine);
		}

		if (materialCombines.Count == 0)
		{
			if (meshCollider != null)
				meshCollider.sharedMesh = null;
			return;
		}

		colliderMesh.CombineMeshes(materialCombines.ToArray(), true, true);

		int vertexCount = colliderMesh.vertexCount;
		Vector3[] vertices = colliderMesh.vertices;
		Vector3[] normals = colliderMesh.normals;
		Vector2[] uvs = colliderMesh.uv;
		Vector2[] uv2s = colliderMesh.uv2;
		Vector4[] tans = new Vector4[vertexCount];
		Color[] colors = colliderMesh.colors;

		for (var j = 0; j < vertexCount; ++j)
		{
			Matrix4x4 upFrame = EvaluateUpFrame(vertices[j].x);
			float fIndex = 0.0f;
			if (SegmentSet != null)
			{
				fIndex = (vertices[j].x / SegmentSet.SegmentLength + 0.5f);
			}
			float fTime = uv2s[j].x;
			int index = Mathf.Clamp(Mathf.RoundToInt(fIndex - fTime), 0, segmentCount - 1);

			// The segment's original uv is kept and moved to uv2 after uv is overwritten.
			Vector2 uv = uvs[j];
			// uv.x becomes the across-track position and uv.y the acceleration lerped between the
			// vertex's two knots.
			uvs[j].x = -vertices[j].z;
			uvs[j].y = Mathf.Lerp(knots[index].Acceleration, knots[index + 1].Acceleration, fTime);
			uv2s[j] = uv;

			if (StickyOverride)
			{
				// StickyOverride forces uv2.x to 1 on every collider vertex.
				uv2s[j].x = 1.0f;
			}

			vertices[j].x = 0;
			vertices[j] = upFrame.MultiplyPoint3x4(vertices[j]);
			normals[j] = upFrame.MultiplyVector(normals[j]);
			// The red channel of the segment mesh's vertex colour picks whether the tangent
			// follows the curve direction or its reverse.
			if (colors[j].r > 0.5f)
			{
				tans[j] = upFrame.Tangent();
			}
			else
			{
				tans[j] = -upFrame.Tangent();
			}
		}

		colliderMesh.vertices = vertices;
		colliderMesh.normals = normals;
		colliderMesh.tangents = tans;
		colliderMesh.uv = uvs;
		colliderMesh.uv2 = uv2s;
		colliderMesh.RecalculateBounds();

		meshCollider.sharedMesh = colliderMesh;
	}

	void UpdateFixtures()
	{
		TrackSegmentKnot[] KnotHack = GetKnots();
		int segmentCount = KnotHack.Length - (Neighbors[1] == null ? 1 : 2);

		// Earlier fixtures are destroyed first, so repeated rebuilds do not stack copies.
		for (var i = 0; i < fixtures.Count; ++i)
		{
			if (fixtures[i])
				Destroy(fixtures[i].gameObject);
		}
		fixtures.Clear();

		for (var j = 0; j < segmentCount; ++j)
		{
			var segmentFixtures = SegmentSet.GetSegment(KnotHack[j].Type, KnotHack[j + 1].Type).Fixtures;
			for (var i = 0; i < segmentFixtures.Length; ++i)
			{
				if (segmentFixtures[i])
				{
					// Skips all fixtures when no LevelManager exists, and editor-only fixtures
					// outside the level editor.
					if (!LevelManager.Exists || !LevelManager.Instance.IsLevelEditor && segmentFixtures[i].InEditorOnly)
						continue;

					Fixture fix = Instantiate(segmentFixtures[i], transform, false);
					fixtures.Add(fix);
					Vector3 fp = fix.transform.localPosition;

					// The same segment offset and bending as mesh vertices are applied to the
					// fixture position.
					fp.x += (j - 0.5f) * SegmentSet.SegmentLength;

					Matrix4x4 upFrame = EvaluateUpFrame(fp.x);

					fp.x = 0;

					fix.transform.localPosition = upFrame.MultiplyPoint3x4(fp);
					// Forward follows the frame's binormal and up its normal, combined with the
					// prefab's own rotation.
					fix.transform.localRotation *= Quaternion.LookRotation(upFrame.Binormal(), upFrame.Normal());
				}
			}
		}
	}

	Vector3 GetWorldNode(int index)
	{
		return transform.localToWorldMatrix.MultiplyPoint3x4(Nodes[index]);
	}

	/// <summary>
	/// Start compares this piece's start node with other's end node; otherwise this end with
	/// other's start. z is dropped, so snapping works only in the x-y plane.
	/// </summary>
	Vector3 GetSnapVector(TrackPiece other, bool start)
	{
		if (other != null)
		{
			int otherIndex = start ? 1 : 0;
			int thisIndex = start ? 0 : 1;

			Vector3 snap = other.GetWorldNode(otherIndex) - GetWorldNode(thisIndex);
			snap.z = 0.0f;
			return snap;
		}
		return Vector3.zero;
	}

	void SnapToPiece(TrackPiece other, bool start)
	{
		int thisIndex = start ? 0 : 1;
		int otherIndex = start ? 1 : 0;
		// Moves the piece so its node lands exactly on the other node, z included.
		transform.position = other.GetWorldNode(otherIndex) - transform.localToWorldMatrix.MultiplyVector(Nodes[thisIndex]);
	}

	/// <summary>
	/// Does nothing when unchanged; otherwise unlinks the old neighbour's reverse link, sets both
	/// object and ID links, and marks all affected pieces dirty.
	/// </summary>
	void SetNeighbor(TrackPiece other, bool start)
	{
		int a = start ? 0 : 1;
		int b = start ? 1 : 0;

		if (Neighbors[a] != other)
		{
			if (Neighbors[a] != null)
			{
				Neighbors[a].Neighbors[b] = null;
				Neighbors[a].Data.Neighbors[b] = string.Empty;
				Neighbors[a].IsDirty = true;
			}

			Neighbors[a] = other;
			Data.Neighbors[a] = (other == null) ? string.Empty : other.Data.ID;
			IsDirty = true;

			if (Neighbors[a] != null)
			{
				Neighbors[a].Neighbors[b] = this;
				Neighbors[a].Data.Neighbors[b] = Data.ID;
				Neighbors[a].IsDirty = true;
			}
		}
	}

	void OnValidate()
	{
		// Ensures at least one world setting and one knot so Knots and GetKnots never index an
		// empty list.
		if (WorldSettings.Count == 0)
			WorldSettings.Add(new WorldSpecificSettings());

		if (Knots.Count == 0)
			Knots.Add(TrackSegmentKnot.Default);

		for (var i = 0; i < WorldSettings.Count; ++i)
			WorldSettings[i].Name = string.Format("World {0}", i + 1);
	}
}
