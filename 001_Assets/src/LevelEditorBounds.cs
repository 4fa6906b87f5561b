/*
 * Draws a flat frame around the editable area of the level. Once the shared data sheet is loaded,
 * it takes the level bounds as a rectangle. Each assignment to Bounds rebuilds a ring mesh whose
 * inner edge is that rectangle and whose outer edge lies width units further out on every side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class LevelEditorBounds : SingleSceneSingleton<LevelEditorBounds>
{
    [SerializeField] private float width = 2f;

    public Rect Bounds
    {
        get { return _bounds; }
        set
        {
            _bounds = value;
            UpdateMesh();
        }
    }
    private Rect _bounds;

    private MeshFilter meshFilter;

    protected override void Awake()
    {
        SetInstance(this);
        meshFilter = gameObject.GetComponent<MeshFilter>();
    }

    IEnumerator Start()
    {
        // Waits until the shared data sheet exists before reading the bounds from it.
        while (GameController.DataSheet == null)
        {
            yield return null;
        }

        var levelBounds = GameController.DataSheet.UCLevelBounds;

        Bounds = levelBounds.GetRect();

        UpdateMesh();
    }

    void UpdateMesh()
    {
        // Reuses the filter's shared mesh when present, so its data is replaced in place; a new
        // mesh is made only the first time.
        if (meshFilter.sharedMesh == null)
        {
            meshFilter.sharedMesh = new Mesh();
        }

        var mesh = meshFilter.sharedMesh;
        // Indices 0 to 3 are the inner corners and 4 to 7 the outer ones, both ordered top left,
        // top right, bottom right, bottom left. For bounds (0,0,10,6) and width 2, the outer top
        // right is (12,8).
        var vertices = new Vector3[]
        {
            new Vector3(Bounds.xMin, Bounds.yMax, 0f),
            new Vector3(Bounds.xMax, Bounds.yMax, 0f),
            new Vector3(Bounds.xMax, Bounds.yMin, 0f),
            new Vector3(Bounds.xMin, Bounds.yMin, 0f),
            
            new Vector3(Bounds.xMin - width, Bounds.yMax + width, 0f),
            new Vector3(Bounds.xMax + width, Bounds.yMax + width, 0f),
            new Vector3(Bounds.xMax + width, Bounds.yMin - width, 0f),
            new Vector3(Bounds.xMin - width, Bounds.yMin - width, 0f),
            
        };

        var uv = new Vector2[8];
        for (var i = 0; i < 8; ++i)
        {
            // UVs are the x and y positions scaled by a quarter, so the texture repeats every 4
            // units; the corner (12,8) maps to (3,2).
            uv[i] = vertices[i] * 0.25f;
        }

        // Two triangles per side join inner and outer corners, leaving the inside of the rectangle
        // open.
        var triangles = new int[]
        {
            0, 4, 1,
            1, 4, 5,

            1, 5, 2,
            2, 5, 6,

            2, 6, 3,
            3, 6, 7,

            3, 7, 0,
            0, 7, 4
        };

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();

        meshFilter.sharedMesh = mesh;
    }
}
