// Stand-in for the tweening library's AnimationOrTween.Direction: which way a tween plays.
namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1
    }
}
