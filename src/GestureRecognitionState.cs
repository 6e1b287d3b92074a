/// <summary>
/// Recognition states; Recognized = 4 is the same value as Ended, so the two names compare equal.
/// </summary>
public enum GestureRecognitionState
{
    Ready,
    Started,
    InProgress,
    Failed,
    Ended,
    Recognized = 4
}
