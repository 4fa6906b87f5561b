/*
 * What a TSPlayableTweenObject asks its TSTweenFab to do when its effects group plays.
 */
namespace FENRIREX
{
    public enum TweenAction
    {
        Play
    }
}
