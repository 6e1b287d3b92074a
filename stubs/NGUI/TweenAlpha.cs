// Stand-in for NGUI's TweenAlpha (outside library, not available here): tweens the alpha of the object's widget or
// panel from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (mRect == null) mRect = GetComponent<UIRect>();
        if (mRect != null) mRect.alpha = Mathf.Lerp(from, to, factor);
    }
}
