/*
 * Scene singleton exposing the editor's camera, cached before the instance is registered.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LevelEditorCamera : SingleSceneSingleton<LevelEditorCamera>
{
	[HideInInspector] public Camera camera;

	protected override void Awake()
	{
		camera = GetComponent<Camera>();
		SetInstance(this);
	}
}
