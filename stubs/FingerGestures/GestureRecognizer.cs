// Stand-in for FingerGestures' recognizer base (outside input library, not available here): follows the engine's pointer (Input mouse button 0 and position, fed by the host) and tells the gesture to OnGesture and by message.
using UnityEngine;

public abstract class GestureRecognizer : MonoBehaviour
{
    // Besides the OnGesture event, the gesture is sent by name to EventMessageTarget (this object when not set).
    public bool UseSendMessage = true;
    public string EventMessageName;
    public GameObject EventMessageTarget;

    private bool m_pressed;
    private Vector2 m_last;

    protected Vector2 PressPosition { get; private set; }
    protected float PressTime { get; private set; }

    protected abstract string DefaultMessageName { get; }

    protected virtual void OnPress() { }
    protected virtual void OnMove(Vector2 position, Vector2 delta) { }
    protected abstract void OnRelease(Vector2 position);

    protected void Update()
    {
        bool pressed = Input.GetMouseButton(0);
        Vector2 position = Input.mousePosition;
        if (pressed && !m_pressed)
        {
            PressPosition = position;
            PressTime = Time.time;
            m_last = position;
            OnPress();
        }
        else if (m_pressed)
        {
            if (position != m_last)
            {
                OnMove(position, position - m_last);
                m_last = position;
            }
            if (!pressed)
            {
                OnRelease(position);
            }
        }
        m_pressed = pressed;
    }

    protected void OnDisable()
    {
        m_pressed = false;
    }

    protected void SendGestureMessage(object gesture)
    {
        if (!UseSendMessage)
        {
            return;
        }
        GameObject target = EventMessageTarget != null ? EventMessageTarget : gameObject;
        target.SendMessage(string.IsNullOrEmpty(EventMessageName) ? DefaultMessageName : EventMessageName,
                           gesture, SendMessageOptions.DontRequireReceiver);
    }
}
