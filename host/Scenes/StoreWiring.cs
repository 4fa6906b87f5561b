// What the store, selection and pack screens need wired in the menu.
using UnityEngine;
using static SceneKit;

public static class StoreWiring
{
    public static void Register()
    {
    }
}
