/*
 * Moves a game object's local position from a single value whose meaning depends on the mode; the
 * start is not known until the animation begins, when OnBegin reads the current position and
 * SettleEnds fixes both ends.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Tweens the local position of a game object.
    /// </summary>
    public class AnimatePosition : EZAnimation
    {
        protected Vector3 m_vStart;
        protected Vector3 m_vEnd;

        public static AnimatePosition Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vValue, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnStart = null, CompletionDelegate delOnEnd = null)
        {
            AnimatePosition pAnimation = new AnimatePosition();
            pAnimation.m_vEnd = vValue;
            pAnimation.Setup(pSubject, eMode, false, delInterpolator, fDuration, fDelay, delOnStart, null, delOnEnd);
            return pAnimation;
        }

        public override ANIM_TYPE GetAnimType()
        {
            return ANIM_TYPE.Translate;
        }

        protected override void OnBegin()
        {
            // Read after any delay, not when Do runs; By (0,10,0) from (5,0,0) runs from (5,0,0)
            // to (5,10,0).
            SettleEnds(((GameObject)m_pSubject).transform.localPosition, ref m_vStart, ref m_vEnd);
        }

        protected override void Apply(float fProgress)
        {
            ((GameObject)m_pSubject).transform.localPosition = m_vStart + (m_vEnd - m_vStart) * fProgress;
        }
    }
}
