// Stand-in for NGUI's UIPanel (outside library, not available here): the group its widgets are drawn in, with an alpha
// over them all, a depth (telling listeners when it changes) and a sorting order. Nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] int mSortingOrder = 0;

    /// <summary>Called with the panel whenever its depth changes.</summary>
    public System.Action<UIPanel> onChangeDepth;

    public override float alpha
    {
        get { return mAlpha; }
        set { SetColorAlpha(value, false); }
    }

    public override Color Color
    {
        get { return new Color(1f, 1f, 1f, mAlpha); }
        set { alpha = value.a; }
    }

    /// <summary>Sets the alpha; bForce applies it even when the kept value already equals it (e.g. after an animation
    /// wrote the field directly), marking the panel's widgets changed.</summary>
    public void SetColorAlpha(float a, bool bForce)
    {
        a = Mathf.Clamp01(a);
        if (!bForce && mAlpha == a) return;
        mAlpha = a;
        UIWidget[] vWidgets = GetComponentsInChildren<UIWidget>(true);
        for (int i = 0; i < vWidgets.Length; i++)
        {
            vWidgets[i].MarkAsChanged();
        }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth == value) return;
            mDepth = value;
            if (onChangeDepth != null) onChangeDepth(this);
        }
    }

    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
}
