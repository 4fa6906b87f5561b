// PopupScene: the popup controller and its popups.
using UnityEngine;
using static SceneKit;

public static class PopupScenes
{
    public static void Register()
    {
        Engine.RegisterScene("PopupScene", () => Make<PopupController>());
    }
}
