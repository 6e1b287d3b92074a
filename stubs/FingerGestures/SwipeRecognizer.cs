// Stand-in for FingerGestures' SwipeRecognizer (outside input library, not available here): a press released quickly after a long enough move along one axis is a swipe that way.
using System;
using UnityEngine;

public class SwipeRecognizer : GestureRecognizer
{
    private const float MinDistance = 20f;
    private const float MaxDuration = 1f;
    // The move's side part may be at most this share of its main part.
    private const float DirectionTolerance = 0.5f;

    public event Action<SwipeGesture> OnGesture;

    protected override string DefaultMessageName { get { return "OnSwipe"; } }

    protected override void OnRelease(Vector2 position)
    {
        Vector2 move = position - PressPosition;
        if (move.magnitude < MinDistance || Time.time - PressTime > MaxDuration)
        {
            return;
        }

        float dx = Mathf.Abs(move.x);
        float dy = Mathf.Abs(move.y);
        if (Mathf.Min(dx, dy) > Mathf.Max(dx, dy) * DirectionTolerance)
        {
            return;
        }

        FingerGestures.SwipeDirection direction;
        if (dx >= dy)
        {
            direction = move.x > 0f ? FingerGestures.SwipeDirection.Right : FingerGestures.SwipeDirection.Left;
        }
        else
        {
            direction = move.y > 0f ? FingerGestures.SwipeDirection.Up : FingerGestures.SwipeDirection.Down;
        }

        SwipeGesture gesture = new SwipeGesture();
        gesture.Direction = direction;
        if (OnGesture != null)
        {
            OnGesture(gesture);
        }
        SendGestureMessage(gesture);
    }
}
