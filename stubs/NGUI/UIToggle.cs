// Stand-in for NGUI's UIToggle (outside library, not available here): a checkbox; a click flips its value and a change
// runs its onChange list, with UIToggle.current set to it.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose onChange list is running.</summary>
    public static UIToggle current;

    public bool startsActive = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive;
    bool mStarted = false;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (mIsActive != value) Set(value);
        }
    }

    void Start()
    {
        mIsActive = startsActive;
        mStarted = true;
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        mIsActive = state;
        UIToggle pLast = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = pLast;
    }
}
