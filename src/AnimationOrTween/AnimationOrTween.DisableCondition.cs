/*
 * Disable rule keyed to play direction: DisableAfterReverse is -1, DoNotDisable 0 (the default),
 * DisableAfterForward 1.
 */
namespace AnimationOrTween
{
    public enum DisableCondition
    {
        DisableAfterReverse = -1,
        DoNotDisable,
        DisableAfterForward
    }
}
