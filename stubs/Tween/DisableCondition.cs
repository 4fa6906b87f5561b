// Stand-in for the tweening library's AnimationOrTween.DisableCondition: when a finished tween disables its target (values match Direction).
namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1
    }
}
