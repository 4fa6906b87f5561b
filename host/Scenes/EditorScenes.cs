// The level editor scene (LevelEditor).
using UnityEngine;
using static SceneKit;

public static class EditorScenes
{
    public static void Register()
    {
    }
}
