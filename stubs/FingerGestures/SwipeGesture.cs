// Stand-in for FingerGestures' SwipeGesture (outside input library, not available here): one swipe.
public class SwipeGesture
{
    public FingerGestures.SwipeDirection Direction { get; internal set; }
}
