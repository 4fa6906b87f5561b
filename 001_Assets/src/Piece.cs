/*
 * Base behaviour for placeable level-editor pieces. Enabled pieces register themselves in the
 * static Blocks list and leave it when disabled. A single static Selected piece drives whether the
 * Manipulator is shown. After the user moves a piece, PostTransform pulls its pivot back inside
 * the LevelEditorBounds area and then Snap aligns it to the nearest matching Fixture.
 * UpdateTransformData copies the local transform into the serializable PieceData for saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Piece : MonoBehaviour
{
    protected bool IsDirty;
    private static Piece _selected;
    private static List<Piece> _selection;

    public static List<Piece> Blocks = new List<Piece>();

    public string UIName;
    [SerializeField] private Transform _pivot;
    [SerializeField] private FixtureType fixtureType;
    public Sprite Icon;
    public bool AvailableInEditor;
    public bool Persistent;
    public bool rotatable = true;
    [SerializeField] private bool fixtureRotation = true;
    public List<ResettableComponent> ResettableComponents = new List<ResettableComponent>();

    public PieceData Data = new PieceData(null, Vector3.zero, Quaternion.identity, Vector3.one);

    [HideInInspector] public TrackContainer trackContainer;

    /// <summary>
    /// Setting this shows the Manipulator for a non-null piece and hides it for null, so clearing
    /// the selection through this property also hides the gizmo.
    /// </summary>
    public static Piece Selected
    {
        get { return _selected; }
        set
        {
            if (value == null)
                SingleSceneSingleton<Manipulator>.Instance.Hide();
            else
                SingleSceneSingleton<Manipulator>.Instance.Show();

            _selected = value;
        }
    }

    public virtual void OnEnable()
    {
        Blocks.Add(this);
    }

    public virtual void OnDisable()
    {
        Blocks.Remove(this);
    }

    public virtual void Rebuild()
    {
    }

    public virtual void Disconnect()
    {
    }

    /// <summary>
    /// Pivot lookup order: an assigned _pivot first, then for a TrackPiece the midpoint of its
    /// first two nodes, otherwise the transform itself.
    /// </summary>
    public Vector3 LocalPivotPosition
    {
        get
        {
            if (_pivot)
                return _pivot.localPosition;

            // special case for Track.
            var track = this as TrackPiece;
            if (track)
            {
                return (track.Nodes[0] + track.Nodes[1]) / 2f;
            }

            return transform.localPosition;
        }
    }

    public Vector3 PivotPosition
    {
        get
        {
            if (_pivot)
                return _pivot.position;

            // special case for Track.
            var track = this as TrackPiece;
            if (track)
            {
                // Nodes are in the piece's local space, so the midpoint is transformed to world
                // space here.
                return transform.localToWorldMatrix.MultiplyPoint3x4((track.Nodes[0] + track.Nodes[1]) / 2);
            }

            return transform.position;
        }
    }

    public bool IntersectsRay(Ray ray)
    {
        // Tests each child renderer's world-space axis-aligned box, so a hit may come from empty
        // space inside that box rather than from the mesh.
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (var item in renderers)
        {
            if (item.bounds.IntersectRay(ray))
                return true;
        }
        return false;
    }

    public bool IntersectsBounds(Bounds box)
    {
        var renderers = GetComponentsInChildren<Renderer>();
        foreach (var item in renderers)
        {
            if (item.bounds.Intersects(box))
                return true;
        }
        return false;
    }

    public static void DeleteSelected()
    {
        if (Selected != null)
        {
            // Disconnect runs before Destroy, while the object is still intact; assigning null
            // afterward hides the Manipulator.
            Selected.Disconnect();
            Destroy(Selected.gameObject);
            Selected = null;
        }
    }

    public void PostTransform()
    {
        // Bring back the position to the boundaries.
        Vector3 newPosition = PivotPosition;

        // Only x and y are clamped and z is left as is. Example: a pivot x of 105 with xMax 100
        // becomes 100.
        newPosition.x = Mathf.Clamp(newPosition.x, SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.xMin, SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.xMax);
        newPosition.y = Mathf.Clamp(newPosition.y, SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.yMin, SingleSceneSingleton<LevelEditorBounds>.Instance.Bounds.yMax);

        // The whole transform shifts by the pivot's correction, so in the example above it moves
        // by -5 on x and keeps the pivot's offset from the object.
        transform.position += newPosition - PivotPosition;

        Snap();
    }

    public virtual void Snap()
    {
        if (fixtureType == FixtureType.None)
            return;

        // Moves the transform's position, not the pivot, onto the fixture; nothing changes when no
        // fixture is found.
        var fixture = Fixture.GetNearestFixture(transform.position, fixtureType);
        if (fixture)
        {
            transform.position = fixture.transform.position;
            if (fixtureRotation)
            {
                transform.rotation = fixture.transform.rotation;
            }
        }
    }

    public void UpdateTransformData()
    {
        Data.Position = this.transform.localPosition;
        Data.Rotation = this.transform.localRotation;
        Data.Scale = this.transform.localScale;
    }

    public virtual void ResetInstance()
    {
    }
}

[System.Serializable]
public struct PieceData
{
    public string ID;
    public string Source;
    public string[] Neighbors;
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 Scale;

    public PieceData(string source, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        // Each constructed PieceData gets a fresh GUID and two neighbour slots that stay null
        // until linked.
        this.ID = Guid.NewGuid().ToString();
        this.Neighbors = new string[2];
        this.Source = source;
        this.Position = position;
        this.Rotation = rotation;
        this.Scale = scale;
    }

    public bool IsStart => this.Source == "Start" || this.Source == "Circle";
    public bool IsCheckpoint => this.Source == "CheckPoint" || this.Source == "CheckPoint_10m";
}
