// Stand-in for FingerGestures' DragGesture (outside input library, not available here): one drag, in screen pixels.
using UnityEngine;

public class DragGesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    public Vector2 Position { get; internal set; }

    /// <summary>
    /// The move since the last event (since the press on Started, zero on Ended).
    /// </summary>
    public Vector2 DeltaMove { get; internal set; }

    public Vector2 TotalMove { get { return Position - StartPosition; } }

    /// <summary>
    /// The object under the finger where the drag began, or null.
    /// </summary>
    public GameObject Selection { get; internal set; }
}
