/// <summary>
/// Finger motion phases None 0, Started 1, Updated 2, Ended 3; the default is None.
/// </summary>
public enum FingerMotionPhase
{
    None,
    Started,
    Updated,
    Ended
}
