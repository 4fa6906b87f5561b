/*
 * Scene singleton that holds the editor camera, input area and manipulator references for other
 * code. On start it hands its camera to the level's main camera with a smooth fade curve. Each
 * frame it keeps the delete button enabled only while a non-persistent piece is selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditor : SingleSceneSingleton<LevelEditor>
{
    public Camera Camera;
    public Graphic InputArea;

    public Manipulator Manipulator;

    [SerializeField] private Button deleteButton;

    protected override void Awake()
    {
        SetInstance(this);
    }

    void Start()
    {
        LevelManager.Instance.MainCamera.SetCamera(Camera, 1f, MainCamera.Blender.FadeCurve.Smooth);
    }

    void Update()
    {
        // The button reference is optional; without it the whole check is skipped.
        if (deleteButton)
        {
            if (Piece.Selected != null)
            {
                deleteButton.interactable = Piece.Selected.Persistent == false;
            }
            else
            {
                deleteButton.interactable = false;
            }
        }
    }
}
