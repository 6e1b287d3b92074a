// Stand-in for NGUI's UIPlayTween (outside library, not available here): plays the tweeners of a target (of the given
// tween group, also of its children with includeChildren) and runs onFinished, with UIPlayTween.current set to it,
// once they have all finished.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    /// <summary>The player whose onFinished list is running.</summary>
    public static UIPlayTween current;

    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public bool includeChildren = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int mActive = 0;

    /// <summary>Plays forward or in reverse; an inactive target is left alone.</summary>
    public void Play(bool forward)
    {
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        if (!go.activeInHierarchy) return;

        UITweener[] vTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        List<UITweener> lPlayed = new List<UITweener>();
        for (int i = 0; i < vTweens.Length; i++)
        {
            if (vTweens[i].tweenGroup == tweenGroup) lPlayed.Add(vTweens[i]);
        }

        // Counted before any plays, as a tweener of no duration finishes inside Play.
        mActive = lPlayed.Count;
        for (int i = 0; i < lPlayed.Count; i++)
        {
            EventDelegate.Add(lPlayed[i].onFinished, OnFinished, true);
            lPlayed[i].Play(forward);
        }
    }

    void OnFinished()
    {
        if (--mActive == 0 && current == null)
        {
            current = this;
            EventDelegate.Execute(onFinished);
            current = null;
        }
    }
}
