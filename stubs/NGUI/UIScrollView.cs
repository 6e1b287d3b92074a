// Stand-in for NGUI's UIScrollView (outside library, not available here): a scrollable panel, with the momentum its
// content still moves with.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    protected Vector3 mMomentum = Vector3.zero;
    protected bool mShouldMove = false;
    UIPanel mPanel;

    /// <summary>The panel on the same object, whose offset is the scroll.</summary>
    public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }
}
