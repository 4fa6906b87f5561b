// What the daily-challenge, leaderboard and Facebook screens need wired.
using UnityEngine;
using static SceneKit;

public static class OnlineWiring
{
    public static void Register()
    {
    }
}
