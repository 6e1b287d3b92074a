// Stand-in for NGUI's UIButton (outside library, not available here): a button that, when clicked (the OnClick
// message) while enabled, runs its onClick list.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick list is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] bool mIsEnabled = true;

    public override bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled == value) return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}
