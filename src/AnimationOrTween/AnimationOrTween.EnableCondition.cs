/*
 * Enable options numbered 0 to 2; an unset value reads as DoNothing.
 */
namespace AnimationOrTween
{
    public enum EnableCondition
    {
        DoNothing,
        EnableThenPlay,
        IgnoreDisabledState
    }
}
