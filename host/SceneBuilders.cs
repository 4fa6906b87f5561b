// One builder per scene name that the game loads: each makes the scene's root objects.
using UnityEngine;

public static class SceneBuilders
{
    public static void RegisterAll()
    {
    }
}
