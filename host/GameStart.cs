// The engine's part of starting the game: the scene builders are registered and LaunchScene is loaded.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class GameStart
{
    public static void Boot()
    {
        SceneBuilders.RegisterAll();
        SceneManager.LoadScene("LaunchScene");
        Engine.Frame();
    }
}
