/*
 * Animates a game object's local scale either from one value, settled against the current scale
 * when it begins, or between two given scales. The two-value overload marks the start as given, so
 * OnBegin leaves both ends as passed and the mode no longer changes the direction.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Tweens the local scale of a game object.
    /// </summary>
    public class AnimateScale : EZAnimation
    {
        protected Vector3 m_vStart;
        protected Vector3 m_vEnd;

        public static AnimateScale Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vValue, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnStart = null, CompletionDelegate delOnEnd = null)
        {
            AnimateScale pAnimation = new AnimateScale();
            // The start is read from the current scale at begin.
            pAnimation.m_vEnd = vValue;
            pAnimation.Setup(pSubject, eMode, false, delInterpolator, fDuration, fDelay, delOnStart, null, delOnEnd);
            return pAnimation;
        }

        public static AnimateScale Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vStart, Vector3 vEnd, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnStart = null, CompletionDelegate delOnEnd = null)
        {
            AnimateScale pAnimation = new AnimateScale();
            pAnimation.m_vStart = vStart;
            pAnimation.m_vEnd = vEnd;
            pAnimation.Setup(pSubject, eMode, true, delInterpolator, fDuration, fDelay, delOnStart, null, delOnEnd);
            return pAnimation;
        }

        public override ANIM_TYPE GetAnimType()
        {
            return ANIM_TYPE.Scale;
        }

        protected override void OnBegin()
        {
            // Explicit ends are kept even for From or By, so From with (1,1,1) and (2,2,2) still
            // grows.
            if (m_bHasStart)
            {
                return;
            }

            SettleEnds(((GameObject)m_pSubject).transform.localScale, ref m_vStart, ref m_vEnd);
        }

        /// <summary>
        /// From (1,1,1) to (2,2,2), progress 0.5 gives (1.5,1.5,1.5).
        /// </summary>
        protected override void Apply(float fProgress)
        {
            ((GameObject)m_pSubject).transform.localScale = m_vStart + (m_vEnd - m_vStart) * fProgress;
        }
    }
}
