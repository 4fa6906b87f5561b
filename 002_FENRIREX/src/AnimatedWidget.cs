/*
 * Writes the animatable width and height into the RectTransform's sizeDelta once on enable and
 * every LateUpdate, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedWidget : MonoBehaviour
{
	public float width = 1f;
	public float height = 1f;

	private RectTransform rectTransform;

	void OnEnable()
	{
		rectTransform = GetComponent<RectTransform>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (rectTransform != null)
		{
			rectTransform.sizeDelta = new Vector2(width, height);
		}
	}
}
