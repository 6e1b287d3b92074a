/*
 * Frame-by-frame color fades for tk2dTextMesh and SpriteRenderer, written as extension coroutines
 * that a MonoBehaviour must run with StartCoroutine. Each one turns its EaseType into an easing
 * function through Ease.FromType, advances an elapsed time by the frame delta, and blends the
 * color by the eased fraction. ColorTo goes from the current color to the target. ColorFrom starts
 * at the target and returns to the color the object had when the coroutine began.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// This class contains many useful coroutines that can be used to animate stuffs in our game.
/// </summary>
public static class Anima
{
    /// <summary>
    /// Serializable so a duration and ease type can be edited together in the inspector and handed
    /// to callers as one value.
    /// </summary>
    [Serializable]
    public struct AnimParameters
    {
        [SerializeField]
        float m_fDuration;

        [SerializeField]
        EaseType m_eEaseType;

        public AnimParameters(float duration, EaseType easeType)
        {
            this.m_fDuration = duration;
            this.m_eEaseType = easeType;
        }

        public float Duration
        {
            get { return m_fDuration; }
            set { m_fDuration = value; }
        }

        public EaseType EaseType
        {
            get { return m_eEaseType; }
            set { m_eEaseType = value; }
        }
    } // AnimParameters

    /// <summary>
    /// Reads the start color on the coroutine's first step, not when the iterator is created, so
    /// later changes made before it starts are respected.
    /// </summary>
    public static IEnumerator ColorTo(this tk2dTextMesh textMesh, Color target, float duration, EaseType easeType = EaseType.Linear)
    {
        Easer ease = Ease.FromType(easeType);
        float elapsed = 0.0f;
        Color start = textMesh.color;
        // With a duration of zero or less the loop never runs, the color is left as it is, and the
        // division below is never reached.
        while (elapsed < duration)
        {
            // MoveTowards clamps elapsed at duration, so the last frame always gives a fraction of
            // exactly 1. With duration 0.5 and frames of 0.3 s, elapsed goes 0.3 then 0.5 rather
            // than 0.6, giving fractions 0.6 and 1.0.
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            textMesh.color = Color.Lerp(start, target, ease(elapsed / duration));
            yield return 0;
        }
    }

    /// <summary>
    /// The reverse of ColorTo: the current color is kept as the end, and the first frame jumps
    /// close to the target before easing back.
    /// </summary>
    public static IEnumerator ColorFrom(this tk2dTextMesh textMesh, Color target, float duration, EaseType easeType = EaseType.Linear)
    {
        Easer ease = Ease.FromType(easeType);
        float elapsed = 0.0f;
        Color end = textMesh.color;
        while (elapsed < duration)
        {
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            textMesh.color = Color.Lerp(target, end, ease(elapsed / duration));
            yield return 0;
        }
    }

    /// <summary>
    /// Same stepping as the text-mesh version, applied to a SpriteRenderer color.
    /// </summary>
    public static IEnumerator ColorTo(this SpriteRenderer spriteRenderer, Color target, float duration, EaseType easeType = EaseType.Linear)
    {
        Easer ease = Ease.FromType(easeType);
        float elapsed = 0.0f;
        Color start = spriteRenderer.color;
        while (elapsed < duration)
        {
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            spriteRenderer.color = Color.Lerp(start, target, ease(elapsed / duration));
            yield return 0;
        }
    }

    public static IEnumerator ColorFrom(this SpriteRenderer spriteRenderer, Color target, float duration, EaseType easeType = EaseType.Linear)
    {
        Easer ease = Ease.FromType(easeType);
        float elapsed = 0.0f;
        Color end = spriteRenderer.color;
        while (elapsed < duration)
        {
            elapsed = Mathf.MoveTowards(elapsed, duration, Time.deltaTime);
            spriteRenderer.color = Color.Lerp(target, end, ease(elapsed / duration));
            yield return 0;
        }
    }
} // Anima
