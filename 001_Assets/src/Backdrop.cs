/*
 * Before this camera renders each frame, stretches Texture across the whole screen in top-left
 * pixel coordinates as a backdrop; it does nothing while no texture is set.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class Backdrop : MonoBehaviour {
    [SerializeField]
    private Texture Texture;
    private void OnPreRender()
    {
        if (!Texture) { return; }
        GL.PushMatrix();
        GL.LoadPixelMatrix(0, Screen.width, Screen.height, 0);
        Graphics.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture);
        GL.PopMatrix();
    }
}
