/*
 * Keeps a GUI camera sized and centred on the main camera's pixel rectangle, and turns the main
 * camera off while a scene load is in progress. The main camera is cached in OnEnable.
 */
using UnityEngine;

public class GUICamera : MonoBehaviour
{
    [SerializeField]
    private Camera camera;

    private Rect rect;

    private Camera cachedMaincamera;

    private void OnEnable()
    {
        this.cachedMaincamera = Camera.main;
    }

    private void Update()
    {
        if (this.camera == null || this.cachedMaincamera == null)
        {
            return;
        }
        this.cachedMaincamera.enabled = !LoadSceneLoader.IsLoading;
        // Recomputes only when the pixel rect has changed and both of its sides are non-zero. For
        // a 1920 by 1080 rect, the orthographic size becomes 540 and the camera moves to x 960, y
        // 540, so the view spans 0 to 1080 vertically.
        if (!(this.rect == this.cachedMaincamera.pixelRect))
        {
            Rect pixelRect = this.cachedMaincamera.pixelRect;
            if (pixelRect.height != 0f)
            {
                pixelRect = this.cachedMaincamera.pixelRect;
                if (pixelRect.width != 0f)
                {
                    this.rect = this.cachedMaincamera.pixelRect;
                    this.camera.orthographicSize = this.rect.height * 0.5f;
                    Vector3 position = this.camera.transform.position;
                    position.x = this.rect.width * 0.5f;
                    position.y = this.rect.height * 0.5f;
                    this.camera.transform.position = position;
                }
            }
        }
    }
}
