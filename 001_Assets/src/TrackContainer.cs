/*
 * Scene object for one track segment. It reports when a world position crosses halfway between its
 * two nodes on x, and it keeps a padded box around its colliders.
 */
using System;
using UnityEngine;

public class TrackContainer : MonoBehaviour
{
    public int Index;
    public bool IsHalfWay;

    /// <summary>
    /// Stored with its center relative to transform.position; the Bounds property adds the current
    /// position back.
    /// </summary>
    private Bounds _bounds;

    public Vector3[] Nodes = new Vector3[2];

    public Bounds Bounds
    {
        get => new Bounds(this._bounds.center + this.transform.position, this._bounds.size);
    }

    public float heightDelta => this.Nodes[1].y - this.Nodes[0].y;

    float CalculateProgress(Vector3 worldPos)
    {
        float start;
        start = transform.localToWorldMatrix.MultiplyPoint3x4(Nodes[0]).x;
        float end = transform.localToWorldMatrix.MultiplyPoint3x4(Nodes[1]).x;
        // Gives the fraction along world x: nodes at x 10 and 30 with a position at 25 give 0.75.
        return (worldPos.x - start) / (end - start);
    }

    public bool CheckHalfWay(Vector3 worldPos, out float progress)
    {
        progress = this.CalculateProgress(worldPos);
        // Returns true only when the side changes, so callers see each crossing once.
        bool value = progress > 0.5f;
        var prevState = this.IsHalfWay;
        if (prevState != value)
        {
            this.IsHalfWay = value;
            return true;
        }
        return false;
    }

    public void RecalculateBounds()
    {
        Collider[] cols = this.GetComponentsInChildren<Collider>();
        if (cols.Length == 0)
            return;

        this._bounds = cols[0].bounds;
        for (int i = 0; i < cols.Length; i++)
            this._bounds.Encapsulate(cols[i].bounds);

        Vector3 center = this._bounds.center;
        center -= this.transform.position;
        // The bottom edge stays put while the top rises by 1000, because the center moves up 500
        // and the height grows by 1000. The width grows by 25 on each side and the depth is at
        // least 25.
        center.y += 500;

        Vector3 size = this._bounds.size;
        size.x += 50;
        size.y += 1000;
        size.z = Mathf.Max(size.z, 25);

        this._bounds.size = size;
        this._bounds.center = center;
    }
}
