/*
 * Flags of the scene switch, set by TSSceneManager.SwitchScenes. IsLoading is true while a switch
 * runs. IsLoadingFromOtherScene becomes true with the first switch and stays true: every scene
 * loaded after that was reached from another scene, not opened as the first scene of the run.
 */
public static class LoadSceneLoader
{
    public static bool IsLoading { get; internal set; }

    public static bool IsLoadingFromOtherScene { get; internal set; }
}
