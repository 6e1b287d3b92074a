// Stand-in for the Ease half of the Auto/Ease coroutine tween helper (outside library, not available here): the curve for each EaseType.
using UnityEngine;

public static class Ease
{
    private const float BackAmount = 1.70158f;

    /// <summary>
    /// The curve for the type: progress 0..1 in, eased progress out (0 at 0, 1 at 1; Back and Elastic overshoot between).
    /// </summary>
    public static Easer FromType(EaseType type)
    {
        switch (type)
        {
            case EaseType.QuadIn:       return t => t * t;
            case EaseType.QuadOut:      return t => t * (2f - t);
            case EaseType.QuadInOut:    return t => InOut(t, u => u * u);
            case EaseType.CubeIn:       return t => t * t * t;
            case EaseType.CubeOut:      return t => Out(t, u => u * u * u);
            case EaseType.CubeInOut:    return t => InOut(t, u => u * u * u);
            case EaseType.QuintOut:     return t => Out(t, u => u * u * u * u * u);
            case EaseType.BackIn:       return BackIn;
            case EaseType.BackOut:      return t => Out(t, BackIn);
            case EaseType.BackInOut:    return t => InOut(t, BackIn);
            case EaseType.ExpoIn:       return ExpoIn;
            case EaseType.ExpoOut:      return t => Out(t, ExpoIn);
            case EaseType.ExpoInOut:    return t => InOut(t, ExpoIn);
            case EaseType.SineIn:       return t => 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.SineOut:      return t => Mathf.Sin(t * Mathf.PI * 0.5f);
            case EaseType.SineInOut:    return t => 0.5f - 0.5f * Mathf.Cos(t * Mathf.PI);
            case EaseType.ElasticIn:    return ElasticIn;
            case EaseType.ElasticOut:   return t => Out(t, ElasticIn);
            case EaseType.ElasticInOut: return t => InOut(t, ElasticIn);
            default:                    return t => t;
        }
    }

    private static float BackIn(float t)
    {
        return t * t * ((BackAmount + 1f) * t - BackAmount);
    }

    private static float ExpoIn(float t)
    {
        return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
    }

    private static float ElasticIn(float t)
    {
        if (t <= 0f || t >= 1f)
        {
            return Mathf.Clamp01(t);
        }
        // Period 0.3 of the whole run, rising out of a decaying wave.
        return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
    }

    // The Out curve is the In curve mirrored; InOut runs In for the first half and Out for the second.
    private static float Out(float t, Easer ease)
    {
        return 1f - ease(1f - t);
    }

    private static float InOut(float t, Easer ease)
    {
        return t < 0.5f ? 0.5f * ease(2f * t) : 1f - 0.5f * ease(2f - 2f * t);
    }
}
