// The player object of the menu and of the race scenes: the character and the ride are loaded into
// it at run time, so those references start empty.
using UnityEngine;
using static SceneKit;

public static class PlayerRig
{
    public static Player Build(Component parent, bool menu)
    {
        var player = Make<Player>("Player", parent);
        player.IsMenuPlayer = menu;
        var physical = Make<PhysicalPlayer>("PhysicalPlayer", player);
        physical.rigidbody = physical.gameObject.AddComponent<Rigidbody>();
        // The body that touches the track's triggers: the ride's layer and a collider.
        physical.gameObject.layer = LayerMask.NameToLayer("Ride");
        physical.gameObject.AddComponent<BoxCollider>();
        player.PhysicalPlayer = physical;
        Engine.FillPlaceholders();
        player.CharInstance = null;
        player.RideInstance = null;
        physical.Character = null;
        physical.Ride = null;
        // The menu shows the player; it doesn't drive it.
        physical.enabled = !menu;
        return player;
    }
}
