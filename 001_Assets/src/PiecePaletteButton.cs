/*
 * Palette button that, when clicked, spawns its source piece under the camera and selects it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PiecePaletteButton : MonoBehaviour, IPointerClickHandler
{
    public Piece Source;

    Camera cachedMainCamera;

    void OnEnable()
    {
        cachedMainCamera = Camera.main;
    }

    public void SetText(string text)
    {
        GetComponentInChildren<Text>().text = text;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The camera position is converted into the first track container's local space and
        // flattened to z = 0. The piece is created there with no rotation and unit scale.
        Vector3 position = TrackManager.Instance.trackContainers[0].transform.worldToLocalMatrix.MultiplyPoint3x4(cachedMainCamera.transform.position);
        position.z = 0f;
        PieceData pieceData = new PieceData(Source.name, position, Quaternion.identity, Vector3.one);
        Piece piece = TrackManager.Instance.SpawnBuildingBlockEditor(pieceData, TrackManager.Instance.trackContainers[0].transform);
        // The new piece becomes the selection, so the manipulator can act on it at once.
        Piece.Selected = piece;
    }
}
