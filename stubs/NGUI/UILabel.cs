// Stand-in for NGUI's UILabel (outside library, not available here): a widget holding the text it shows.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { if (mText != value) { mText = value; MarkAsChanged(); } }
    }
}
