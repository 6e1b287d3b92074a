// Stand-in for NGUI's UIButtonColor (outside library, not available here): keeps a button's state (normal, hover,
// pressed, disabled) and gives the target widget the colour of that state.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    protected State mState = State.Normal;
    protected Color mDefaultColor = Color.white;
    protected UIWidget mWidget;
    protected bool mInitDone = false;

    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        mWidget = tweenTarget.GetComponent<UIWidget>();
        if (mWidget != null) mDefaultColor = mWidget.color;
    }

    protected virtual void OnEnable()
    {
        if (!isEnabled) SetState(State.Disabled, true);
    }

    protected virtual void OnDisable()
    {
        if (mInitDone) SetState(State.Normal, true);
    }

    protected virtual void OnHover(bool isOver)
    {
        if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled) SetState(isPressed ? State.Pressed : State.Normal, false);
    }

    /// <summary>Sets the state and colours the target widget for it, keeping the widget's alpha (nothing fades
    /// between colours here, so instant or not gives the same).</summary>
    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        mState = state;
        if (mWidget == null) return;
        Color c;
        switch (state)
        {
            case State.Hover: c = hover; break;
            case State.Pressed: c = pressed; break;
            case State.Disabled: c = disabledColor; break;
            default: c = mDefaultColor; break;
        }
        c.a = mWidget.alpha;
        mWidget.color = c;
    }
}
