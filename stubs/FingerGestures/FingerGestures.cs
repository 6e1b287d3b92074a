// Stand-in for FingerGestures (outside input library, not available here): the swipe directions its gestures report.
public static class FingerGestures
{
    [System.Flags]
    public enum SwipeDirection
    {
        None = 0,
        Right = 1,
        Left = 2,
        Up = 4,
        Down = 8
    }
}
