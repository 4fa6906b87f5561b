/*
 * Copies the animatable alpha field to this object's CanvasRenderer once on enable and every
 * LateUpdate, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedAlpha : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	private CanvasRenderer canvasRenderer;

	void OnEnable()
	{
		canvasRenderer = GetComponent<CanvasRenderer>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (canvasRenderer != null)
		{
			canvasRenderer.SetAlpha(alpha);
		}
	}
}
