/*
 * Moves a game object along a curved path: Do stores the end and a control offset, OnBegin settles
 * the ends from the current position by mode and turns the offset into an absolute control point,
 * and Apply evaluates the quadratic Bezier each frame.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Flies a game object's local position along a quadratic Bezier curve. The control point is
    /// given relative to the middle of the straight path, or as an absolute local position.
    /// </summary>
    public class ClbAnimatePositionBezier : EZAnimation
    {
        protected Vector3 m_vStart;
        protected Vector3 m_vEnd;
        protected Vector3 m_vControl;
        protected bool m_bAbsoluteControl;

        public static ClbAnimatePositionBezier Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vPosition, Vector3 vControlOffset, Interpolator delInterpolator, float fDuration)
        {
            ClbAnimatePositionBezier pAnimation = new ClbAnimatePositionBezier();
            pAnimation.m_vEnd = vPosition;
            pAnimation.m_vControl = vControlOffset;
            pAnimation.Setup(pSubject, eMode, false, delInterpolator, fDuration, 0f, null, null, null);
            return pAnimation;
        }

        /// <summary>
        /// Works whenever called, since OnBegin only adds the midpoint to a relative control.
        /// </summary>
        public void SetAbsoluteControlPosition(Vector3 vControl)
        {
            m_vControl = vControl;
            m_bAbsoluteControl = true;
        }

        public override ANIM_TYPE GetAnimType()
        {
            return ANIM_TYPE.FLY;
        }

        protected override void OnBegin()
        {
            SettleEnds(((GameObject)m_pSubject).transform.localPosition, ref m_vStart, ref m_vEnd);

            if (!m_bAbsoluteControl)
            {
                // From (0,0,0) to (10,0,0) with offset (0,5,0) the control becomes (5,5,0); the
                // flag keeps the midpoint from being added twice.
                m_vControl += (m_vStart + m_vEnd) * .5f;
                m_bAbsoluteControl = true;
            }
        }

        protected override void Apply(float fProgress)
        {
            // With the example above, progress 0.5 gives a quarter of the start plus half the
            // control plus a quarter of the end, (5,2.5,0).
            float fRest = 1f - fProgress;
            ((GameObject)m_pSubject).transform.localPosition = m_vStart * (fRest * fRest) + m_vControl * (2f * fRest * fProgress) + m_vEnd * (fProgress * fProgress);
        }
    }
}
