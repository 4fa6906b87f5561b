using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI graphic that draws a filled ellipse sized by sizeDelta as a triangle fan around the centre.
/// It reports a raycast hit for every point.
/// </summary>
public class Sunburst : MaskableGraphic
{
    private Vector2 cachedZeroVector2;
    private Vector3 cachedZeroVector3;

	[SerializeField]
	private int resolution = 16;

    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        return true;
    }

    protected override void Awake()
    {
        base.Awake();

        cachedZeroVector2 = Vector2.zero;
        cachedZeroVector3 = Vector3.zero;

        if (resolution == 32)
        {
            resolution = 16;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();

        vh.AddVert(cachedZeroVector3, this.color, cachedZeroVector2);

        // There are resolution + 1 rim vertices, and the last one repeats the first at 2π so the
        // uv t reaches 1. A resolution of 16 gives 18 vertices and 16 triangles.
        for (int i = 0; i < resolution + 1; i++)
        {
            float t = i / (float)resolution;
            float angle = t * Mathf.PI * 2;

            vh.AddVert
            (
                new Vector3(Mathf.Cos(angle) * rectTransform.sizeDelta.x, Mathf.Sin(angle) * rectTransform.sizeDelta.y) * 0.5f,
                this.color,
                new Vector2(1f, t)
            );
        }

        for (int i = 0; i < resolution; i++)
        {
            // Each triangle joins the centre, vertex 0, with two neighbouring rim vertices.
            vh.AddTriangle(0, i + 1, i + 2);
        }
    }
}
