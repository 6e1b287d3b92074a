// Stand-in for the Auto half of the Auto/Ease coroutine tween helper (outside library, not available here): coroutines that move or scale a transform over time with an EaseType curve.
using System;
using System.Collections;
using UnityEngine;

public static class Auto
{
    /// <summary>
    /// Moves the transform's world position from where it is to target over duration seconds.
    /// </summary>
    public static IEnumerator MoveTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 start = transform.position;
        return Run(duration, ease, e => transform.position = start + (target - start) * e);
    }

    /// <summary>
    /// Puts the transform at the given world position and moves it back to where it was.
    /// </summary>
    public static IEnumerator MoveFrom(Transform transform, Vector3 from, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 end = transform.position;
        transform.position = from;
        return MoveTo(transform, end, duration, ease);
    }

    public static IEnumerator ScaleTo(Transform transform, Vector3 target, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 start = transform.localScale;
        return Run(duration, ease, e => transform.localScale = start + (target - start) * e);
    }

    /// <summary>
    /// Sets the transform's local scale to from and grows or shrinks it back to the scale it had.
    /// </summary>
    public static IEnumerator ScaleFrom(Transform transform, Vector3 from, float duration, EaseType ease = EaseType.Linear)
    {
        Vector3 end = transform.localScale;
        transform.localScale = from;
        return ScaleTo(transform, end, duration, ease);
    }

    // Applies the eased progress once a frame, on the engine's scaled time, and ends exactly at the target.
    private static IEnumerator Run(float duration, EaseType ease, Action<float> apply)
    {
        Easer curve = Ease.FromType(ease);
        float elapsed = 0f;
        while (elapsed < duration)
        {
            apply(curve(elapsed / duration));
            yield return null;
            elapsed += Time.deltaTime;
        }
        apply(1f);
    }
}
