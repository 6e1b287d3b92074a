// Stand-in for NGUI's UIPopupList (outside library, not available here): a drop-down list of items; choosing a value
// runs its onChange list, with UIPopupList.current set to it.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    /// <summary>The list whose onChange list is running.</summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            UIPopupList pLast = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = pLast;
        }
    }
}
