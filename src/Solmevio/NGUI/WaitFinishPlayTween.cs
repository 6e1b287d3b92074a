/*
 * Lets a coroutine yield until the tweens started by a set of UIPlayTween players have stopped,
 * such as the array PlayTweenAll returns. Unity polls keepWaiting each frame, and it checks each
 * non-null player for a matching tweener on its target that is still enabled.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Waits until no tweener played by the given players is still running. A tweener disables
    /// itself when it ends.
    /// </summary>
    public class WaitFinishPlayTween : CustomYieldInstruction
    {
        private UIPlayTween[] m_vPlayTweens;

        public WaitFinishPlayTween(UIPlayTween[] vPlayTweens)
        {
            m_vPlayTweens = vPlayTweens;
        }

        public override bool keepWaiting
        {
            get
            {
                // A null array means nothing to wait for, so the yield ends at once.
                if (m_vPlayTweens == null)
                {
                    return false;
                }

                for (int i = 0; i < m_vPlayTweens.Length; i++)
                {
                    UIPlayTween pPlayTween = m_vPlayTweens[i];
                    // Destroyed players compare equal to null and are skipped.
                    if (pPlayTween != null && IsPlaying(pPlayTween))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        private static bool IsPlaying(UIPlayTween pPlayTween)
        {
            // A tweener counts as playing when it has the player's tween group and is still
            // enabled; child objects are searched only with includeChildren.
            GameObject pTarget = pPlayTween.tweenTarget != null ? pPlayTween.tweenTarget : pPlayTween.gameObject;
            UITweener[] vTweens = pPlayTween.includeChildren ? pTarget.GetComponentsInChildren<UITweener>() : pTarget.GetComponents<UITweener>();
            for (int i = 0; i < vTweens.Length; i++)
            {
                if (vTweens[i].tweenGroup == pPlayTween.tweenGroup && vTweens[i].enabled)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
