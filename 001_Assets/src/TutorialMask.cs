/*
 * Builds a mesh spanning from the parent rect's corners to this element's own corners, using the
 * image colour. Enabling the element or moving its transform resizes it to its canvas and rebuilds
 * the geometry. Raycasts also require the sprite pixel under the point to be mostly opaque.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

[ExecuteInEditMode]
public class TutorialMask: Image {
    /// <summary>
    /// Cached on first enable and read by both raycasting and mesh building, so the element must
    /// sit under a RectTransform.
    /// </summary>
    RectTransform parentRectTransform;

    protected override void OnEnable() {
        base.OnEnable();
        if(!parentRectTransform) {
            parentRectTransform = rectTransform.parent as RectTransform;
        }
        SetDirty();
    }

    protected override void OnDisable() {
        LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        base.OnDisable();
    }

    public override bool Raycast(Vector2 sp, Camera eventCamera) {
        Vector2 local = parentRectTransform.InverseTransformPoint(sp);
        // Turns the parent-local point into a 0 to 1 coordinate: with parent size 200 by 100 and
        // pivot 0.5, local (50, -25) becomes (0.75, 0.25).
        local.x = local.x / parentRectTransform.sizeDelta.x + parentRectTransform.pivot.x;
        local.y = local.y / parentRectTransform.sizeDelta.y + parentRectTransform.pivot.y;

        // A hit needs alpha above 0.5 at that coordinate in the sprite texture, and reading pixels
        // requires the texture to be readable.
        return base.Raycast(sp, eventCamera) && sprite.texture.GetPixelBilinear(local.x, local.y).a > 0.5f;
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();

        Vector2 uv = Vector2.zero;
        Vector2 smallVertex, bigVertex;
        smallVertex = new Vector2(rectTransform.rect.xMin, rectTransform.rect.yMin);
        bigVertex = new Vector2(parentRectTransform.rect.xMin, parentRectTransform.rect.yMin);

        // Maps parent-local points into this element's local space, so both rings of vertices
        // share one coordinate system.
        Matrix4x4 matrix = rectTransform.worldToLocalMatrix * parentRectTransform.localToWorldMatrix;

        // TOP LEFT
        vh.AddVert(matrix.MultiplyPoint3x4(bigVertex), color, uv);
        // Each corner adds the outer vertex first and then the inner one, so even indices are
        // outer, odd indices are inner, and both share one UV.
        vh.AddVert(smallVertex, color, uv);

        // TOP RIGHT
        uv.x = 1;
        smallVertex.x = rectTransform.rect.xMax; bigVertex.x = parentRectTransform.rect.xMax;

        vh.AddVert(matrix.MultiplyPoint3x4(bigVertex), color, uv);
        vh.AddVert(smallVertex, color, uv);

        // BOTTOM RIGHT
        uv.y = 1;
        smallVertex.y = rectTransform.rect.yMax; bigVertex.y = parentRectTransform.rect.yMax;

        vh.AddVert(matrix.MultiplyPoint3x4(bigVertex), color, uv);
        vh.AddVert(smallVertex, color, uv);

        // BOTTOM LEFT
        uv.x = 0;
        smallVertex.x = rectTransform.rect.xMin; bigVertex.x = parentRectTransform.rect.xMin;

        vh.AddVert(matrix.MultiplyPoint3x4(bigVertex), color, uv);
        vh.AddVert(smallVertex, color, uv);

        // Connecting Top-left
        vh.AddTriangle(0, 1, 2);
        vh.AddTriangle(2, 1, 3);

        // Top-right
        vh.AddTriangle(2, 3, 4);
        vh.AddTriangle(4, 3, 5);

        // Bottom-right
        vh.AddTriangle(4, 5, 6);
        vh.AddTriangle(6, 5, 7);

        // Bottom-left
        vh.AddTriangle(6, 7, 0);
        vh.AddTriangle(0, 7, 1);

        // Connecting Top-bottom
        vh.AddTriangle(0, 2, 4);
        vh.AddTriangle(0, 4, 6);
    }

    void Update() {
        // Clearing hasChanged after reacting stops the rebuild from repeating every frame.
        if(transform.hasChanged) {
            SetDirty();
            transform.hasChanged = false;
        }
    }

    protected IEnumerator UpdateRect() {
        // Waits frame by frame until a canvas exists, then copies its size and position before
        // regenerating the mesh.
        while(canvas == null) {
            yield return 0;
        }
        RectTransform canvasRectTransform = canvas.transform as RectTransform;
        if(canvasRectTransform != null) {
            rectTransform.sizeDelta = canvasRectTransform.sizeDelta;
            rectTransform.position = canvasRectTransform.position;
        }

        SetVerticesDirty();
        UpdateGeometry();
    }

    protected void SetDirty() {
        // A coroutine cannot be started on an inactive object, so the rebuild runs only while the
        // element is active.
        if(IsActive()) StartCoroutine(UpdateRect());
    }
}
