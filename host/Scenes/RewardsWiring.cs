// What the reward, chest, prize-wheel and level-up screens need wired.
using UnityEngine;
using static SceneKit;

public static class RewardsWiring
{
    public static void Register()
    {
    }
}
