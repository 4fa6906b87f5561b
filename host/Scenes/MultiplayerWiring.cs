// What the multiplayer screen needs wired.
using UnityEngine;
using static SceneKit;

public static class MultiplayerWiring
{
    public static void Register()
    {
    }
}
