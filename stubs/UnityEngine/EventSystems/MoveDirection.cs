// Stand-in for the Unity engine API (UnityEngine.EventSystems.MoveDirection), headless; see README.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection
    {
        Left = 0,
        Up = 1,
        Right = 2,
        Down = 3,
        None = 4
    }
}
