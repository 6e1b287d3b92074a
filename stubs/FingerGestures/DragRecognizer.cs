// Stand-in for FingerGestures' DragRecognizer (outside input library, not available here): a press that moves past a few pixels becomes a drag, Started, Updated on every move, Ended on release.
using System;
using UnityEngine;

public class DragRecognizer : GestureRecognizer
{
    private const float MoveTolerance = 5f;

    private DragGesture m_gesture;

    public event Action<DragGesture> OnGesture;

    protected override string DefaultMessageName { get { return "OnDrag"; } }

    protected override void OnPress()
    {
        m_gesture = null;
    }

    protected override void OnMove(Vector2 position, Vector2 delta)
    {
        if (m_gesture == null)
        {
            if ((position - PressPosition).magnitude < MoveTolerance)
            {
                return;
            }
            m_gesture = new DragGesture();
            m_gesture.StartPosition = PressPosition;
            m_gesture.Selection = PickObject(PressPosition);
            Raise(ContinuousGesturePhase.Started, position, position - PressPosition);
        }
        else
        {
            Raise(ContinuousGesturePhase.Updated, position, delta);
        }
    }

    protected override void OnRelease(Vector2 position)
    {
        if (m_gesture != null)
        {
            Raise(ContinuousGesturePhase.Ended, position, Vector2.zero);
            m_gesture = null;
        }
    }

    private void Raise(ContinuousGesturePhase phase, Vector2 position, Vector2 delta)
    {
        DragGesture gesture = m_gesture;
        gesture.Phase = phase;
        gesture.Position = position;
        gesture.DeltaMove = delta;
        if (OnGesture != null)
        {
            OnGesture(gesture);
        }
        SendGestureMessage(gesture);
    }

    // The object whose collider is under the screen point, seen from the main camera.
    private static GameObject PickObject(Vector2 screenPosition)
    {
        Camera camera = Camera.main;
        RaycastHit hit;
        if (camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit))
        {
            return hit.collider.gameObject;
        }
        return null;
    }
}
