/// <summary>
/// Hover transitions: None is 0 and the unset value, Enter is 1, Exit is 2.
/// </summary>
public enum FingerHoverPhase
{
    None,
    Enter,
    Exit
}
