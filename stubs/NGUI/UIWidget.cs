// Stand-in for NGUI's UIWidget (outside library, not available here): a rectangle with colour, alpha, depth and size,
// optionally anchored to another object. Nothing is drawn; what it would show is its state.
using UnityEngine;

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    protected Transform mAnchor;
    protected Vector3 mStartPosition;
    bool mIsVisibleByAlpha = true;
    bool mIsVisibleByPanel = true;

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
    }

    public override Color Color { get { return color; } set { color = value; } }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; color = c; }
    }

    public int width { get { return mWidth; } set { mWidth = Mathf.Max(0, value); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(0, value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>Shown when its panel and its alpha let it, and it is active and enabled.</summary>
    public bool isVisible
    {
        get { return mIsVisibleByAlpha && mIsVisibleByPanel && alpha > 0.001f && enabled && gameObject.activeInHierarchy; }
    }

    /// <summary>Returns whether the visibility changed.</summary>
    public bool UpdateVisibility(bool visibleByAlpha, bool visibleByPanel)
    {
        if (mIsVisibleByAlpha == visibleByAlpha && mIsVisibleByPanel == visibleByPanel) return false;
        mIsVisibleByAlpha = visibleByAlpha;
        mIsVisibleByPanel = visibleByPanel;
        return true;
    }

    /// <summary>Asks for a redraw of the widget; nothing is drawn here, so there is nothing to rebuild.</summary>
    public void MarkAsChanged()
    {
    }

    protected override void OnStart()
    {
        mStartPosition = cachedTransform.localPosition;
    }

    /// <summary>The local position the widget had when it started.</summary>
    public Vector3 GetStartPosition()
    {
        return mStartPosition;
    }

    /// <summary>Anchors all four edges to the target: the widget takes its position and, from a target widget, its size.</summary>
    public void SetAnchor(Transform t)
    {
        mAnchor = t;
        UpdateAnchors();
    }

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go != null ? go.transform : null);
    }

    public void UpdateAnchors()
    {
        if (mAnchor == null) return;
        cachedTransform.position = mAnchor.position;
        UIWidget pTarget = mAnchor.GetComponent<UIWidget>();
        if (pTarget != null)
        {
            width = pTarget.width;
            height = pTarget.height;
        }
    }

    public virtual void LateUpdate()
    {
        UpdateAnchors();
    }
}
