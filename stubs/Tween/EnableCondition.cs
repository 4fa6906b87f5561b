// Stand-in for the tweening library's AnimationOrTween.EnableCondition: what a play does with a disabled target.
namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
        PlayAnyway = 2
    }
}
