// Stand-in for NGUI's UITweener (outside library, not available here): moves a value from its start to its end over
// `duration` seconds (after `delay`) while enabled, forward or in reverse, on real (unscaled) time; at the end it
// disables itself and runs onFinished, with UITweener.current set to it.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>The tweener whose onFinished list is running.</summary>
    public static UITweener current;

    public float delay = 0f;
    public float duration = 1f;
    public int tweenGroup = 0;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor = 0f;
    int mDirection = 1;
    bool mStarted = false;
    float mDelayLeft = 0f;

    // Samples the start value before the first frame (unless Play already did).
    void Start()
    {
        if (!mStarted) Update();
    }

    void Update()
    {
        float fDelta = Time.unscaledDeltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
            fDelta = 0f;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= fDelta;
            if (mDelayLeft > 0f) return;
            fDelta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        mFactor += (duration > 0f ? fDelta / duration : 1f) * mDirection;
        mFactor = Mathf.Clamp01(mFactor);
        bool bFinished = (mDirection > 0 && mFactor >= 1f) || (mDirection < 0 && mFactor <= 0f);
        Sample(mFactor, bFinished);

        if (bFinished)
        {
            enabled = false;
            UITweener pLast = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = pLast;
        }
    }

    /// <summary>Applies the value at the given factor.</summary>
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Plays from where it is, towards the end (forward) or the start; the delay counts again when it was
    /// stopped.</summary>
    public void Play(bool forward)
    {
        mDirection = forward ? 1 : -1;
        if (!enabled)
        {
            mStarted = false;
            enabled = true;
        }
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Goes back to the start of the current direction (the end when playing in reverse).</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }
}
