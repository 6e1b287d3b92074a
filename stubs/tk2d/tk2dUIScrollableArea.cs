// Stand-in for tk2d's tk2dUIScrollableArea (2D Toolkit, outside library, not available here): a window of
// VisibleAreaLength over content of ContentLength; Value (0 to 1) is how far it has scrolled, and the content
// container is moved to match.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
    public enum Axes
    {
        XAxis,
        YAxis,
    }

    public GameObject contentContainer;
    [SerializeField] Axes scrollAxes = Axes.YAxis;
    [SerializeField] float contentLength = 1f;
    [SerializeField] float visibleAreaLength = 1f;
    float percent = 0f;

    public float ContentLength { get { return contentLength; } set { contentLength = value; UpdateContentPosition(); } }
    public float VisibleAreaLength { get { return visibleAreaLength; } set { visibleAreaLength = value; UpdateContentPosition(); } }
    public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); UpdateContentPosition(); } }

    /// <summary>How far the content reaches along the scroll axis, from the positions of the objects in it (down for
    /// the Y axis, right for the X axis).</summary>
    public float MeasureContentLength()
    {
        if (contentContainer == null) return 0f;
        Transform tContent = contentContainer.transform;
        float fLength = 0f;
        Transform[] vParts = contentContainer.GetComponentsInChildren<Transform>();
        for (int i = 0; i < vParts.Length; i++)
        {
            Vector3 p = tContent.InverseTransformPoint(vParts[i].position);
            fLength = Mathf.Max(fLength, scrollAxes == Axes.YAxis ? -p.y : p.x);
        }
        return fLength;
    }

    void UpdateContentPosition()
    {
        if (contentContainer == null) return;
        float fOffset = percent * Mathf.Max(0f, contentLength - visibleAreaLength);
        Transform t = contentContainer.transform;
        Vector3 vPos = t.localPosition;
        if (scrollAxes == Axes.YAxis) vPos.y = fOffset;
        else vPos.x = -fOffset;
        t.localPosition = vPos;
    }
}
