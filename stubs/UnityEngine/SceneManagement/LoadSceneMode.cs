// Stand-in for the Unity engine API (UnityEngine.SceneManagement.LoadSceneMode), headless; see README.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
