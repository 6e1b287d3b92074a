/// <summary>
/// Phases of a continuous gesture; None is 0, so default(ContinuousGesturePhase) is None.
/// </summary>
public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}
