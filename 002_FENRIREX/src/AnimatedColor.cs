/*
 * Copies the animatable color field to the required CanvasRenderer once on enable and every
 * LateUpdate, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(CanvasRenderer))]
public class AnimatedColor : MonoBehaviour
{
	public Color color = Color.white;

	private CanvasRenderer canvasRenderer;

	void OnEnable()
	{
		canvasRenderer = GetComponent<CanvasRenderer>();
		LateUpdate();
	}

	void LateUpdate()
	{
		canvasRenderer.SetColor(color);
	}
}
