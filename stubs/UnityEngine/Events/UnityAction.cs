// Stand-in for the Unity engine API (UnityEngine.Events.UnityAction delegates), headless; see README.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
