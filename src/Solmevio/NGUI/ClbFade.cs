/*
 * Fades colors across a set of IColorable targets, each with its own start and end. The factories
 * build the target array and call Setup with it; OnBegin reads every live target's current color
 * once and fills the per-target from and to arrays by mode; Apply then blends each channel and
 * writes either the alpha alone or the whole color. Destroyed targets are skipped, and the fade
 * keeps running while any target lives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// Fades the alpha, or the whole color, of one or several IColorable. Its subject is always
    /// the array of faded targets. DoAlpha takes a delegate for the end and one for every frame;
    /// Do takes one for the start and one for the end.
    /// </summary>
    public class ClbFade : EZAnimation
    {
        protected IColorable[] m_vTargets;
        /// <summary>
        /// Alpha-only fades write through SetColorAlpha, so the color channels stay under other
        /// control.
        /// </summary>
        protected bool m_bAlphaOnly;

        /// <summary>
        /// Used as the start only when a start was given; the single-value DoAlpha passes 0, which
        /// goes unused.
        /// </summary>
        protected float m_fStartAlpha;
        protected float m_fEndAlpha;
        protected Color m_cEnd;

        // Per target start and end, settled when the fade begins.
        protected Color[] m_vFrom;
        /// <summary>
        /// Entries of targets already dead at begin keep default values and are never read.
        /// </summary>
        protected Color[] m_vTo;

        /// <summary>
        /// No start is given, so the mode decides whether fAlpha is the end, the start or a delta.
        /// </summary>
        public static ClbFade DoAlpha(IColorable pTarget, ANIM_MODE eMode, float fAlpha, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnComplete = null, CompletionDelegate delOnFrame = null)
        {
            return StartAlpha(new IColorable[] { pTarget }, eMode, false, 0f, fAlpha, delInterpolator, fDuration, fDelay, delOnComplete, delOnFrame);
        }

        /// <summary>
        /// With a start given the mode is ignored: the fade begins at the current color with
        /// fStartAlpha.
        /// </summary>
        public static ClbFade DoAlpha(IColorable pTarget, ANIM_MODE eMode, float fStartAlpha, float fEndAlpha, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnComplete = null, CompletionDelegate delOnFrame = null)
        {
            return StartAlpha(new IColorable[] { pTarget }, eMode, true, fStartAlpha, fEndAlpha, delInterpolator, fDuration, fDelay, delOnComplete, delOnFrame);
        }

        public static ClbFade DoAlpha(IColorable[] vTargets, ANIM_MODE eMode, float fStartAlpha, float fEndAlpha, Interpolator delInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate delOnComplete = null, CompletionDelegate delOnFrame = null)
        {
            return StartAlpha(vTargets, eMode, true, fStartAlpha, fEndAlpha, delInterpolator, fDuration, fDelay, delOnComplete, delOnFrame);
        }

        /// <summary>
        /// Fades the target's color to (To), from (From) or by (By) cColor. With bIncludeChildren,
        /// a target that is a component fades together with every IColorable below it.
        /// </summary>
        public static ClbFade Do(IColorable pTarget, ANIM_MODE eMode, Color cColor, Interpolator delInterpolator, float fDuration, float fDelay, CompletionDelegate delOnStart, CompletionDelegate delOnEnd, bool bIncludeChildren)
        {
            IColorable[] vTargets = new IColorable[] { pTarget };
            Component pComponent = pTarget as Component;
            if (bIncludeChildren && pComponent != null)
            {
                List<IColorable> lTargets = new List<IColorable>();
                // Passing true includes inactive children, and the result includes the component's
                // own game object, so pTarget's own IColorable stays in the list.
                Component[] vComponents = pComponent.GetComponentsInChildren<Component>(true);
                for (int i = 0; i < vComponents.Length; i++)
                {
                    if (vComponents[i] is IColorable)
                    {
                        lTargets.Add((IColorable)vComponents[i]);
                    }
                }
                vTargets = lTargets.ToArray();
            }

            ClbFade pFade = new ClbFade();
            pFade.m_vTargets = vTargets;
            pFade.m_bAlphaOnly = false;
            pFade.m_cEnd = cColor;
            // The start is never given here, so the mode reads cColor as the end, the start or a
            // delta; there is no per-frame delegate.
            pFade.Setup(vTargets, eMode, false, delInterpolator, fDuration, fDelay, delOnStart, null, delOnEnd);
            return pFade;
        }

        private static ClbFade StartAlpha(IColorable[] vTargets, ANIM_MODE eMode, bool bHasStart, float fStartAlpha, float fEndAlpha, Interpolator delInterpolator, float fDuration, float fDelay, CompletionDelegate delOnComplete, CompletionDelegate delOnFrame)
        {
            ClbFade pFade = new ClbFade();
            pFade.m_vTargets = vTargets;
            pFade.m_bAlphaOnly = true;
            pFade.m_fStartAlpha = fStartAlpha;
            pFade.m_fEndAlpha = fEndAlpha;
            // delOnComplete takes the end slot and delOnFrame the frame slot; alpha fades have no
            // start delegate.
            pFade.Setup(vTargets, eMode, bHasStart, delInterpolator, fDuration, fDelay, null, delOnFrame, delOnComplete);
            return pFade;
        }

        public override ANIM_TYPE GetAnimType()
        {
            return ANIM_TYPE.Fade;
        }

        protected override void OnBegin()
        {
            m_vFrom = new Color[m_vTargets.Length];
            m_vTo = new Color[m_vTargets.Length];
            for (int i = 0; i < m_vTargets.Length; i++)
            {
                if (!IsAlive(m_vTargets[i]))
                {
                    continue;
                }

                Color cCurrent = m_vTargets[i].Color;
                Color cValue = cCurrent;
                if (m_bAlphaOnly)
                {
                    // Alpha-only keeps the current RGB, so only alpha differs between the ends.
                    cValue.a = m_fEndAlpha;
                }
                else
                {
                    cValue = m_cEnd;
                }

                // Only alpha fades reach this branch, as Do always passes no start.
                if (m_bHasStart)
                {
                    m_vFrom[i] = cCurrent;
                    m_vFrom[i].a = m_fStartAlpha;
                    m_vTo[i] = cValue;
                }
                else if (m_eMode == ANIM_MODE.From)
                {
                    // With current alpha 1 and fAlpha 0, the target starts at 0 and fades back to
                    // 1.
                    m_vFrom[i] = cValue;
                    m_vTo[i] = cCurrent;
                }
                else if (m_eMode == ANIM_MODE.By)
                {
                    // Adds to the current value channel by channel: alpha 0.4 By 0.3 ends at 0.7.
                    m_vFrom[i] = cCurrent;
                    m_vTo[i] = m_bAlphaOnly ? new Color(cCurrent.r, cCurrent.g, cCurrent.b, cCurrent.a + m_fEndAlpha) : new Color(cCurrent.r + m_cEnd.r, cCurrent.g + m_cEnd.g, cCurrent.b + m_cEnd.b, cCurrent.a + m_cEnd.a);
                }
                else
                {
                    // To, FromTo and Enabled all run from the current color to the given one.
                    m_vFrom[i] = cCurrent;
                    m_vTo[i] = cValue;
                }
            }
        }

        protected override void Apply(float fProgress)
        {
            for (int i = 0; i < m_vTargets.Length; i++)
            {
                if (!IsAlive(m_vTargets[i]))
                {
                    continue;
                }

                Color cFrom = m_vFrom[i];
                Color cTo = m_vTo[i];
                // Each channel moves linearly: alpha 1 to 0 at progress 0.25 gives 0.75.
                Color cValue = new Color(cFrom.r + (cTo.r - cFrom.r) * fProgress, cFrom.g + (cTo.g - cFrom.g) * fProgress, cFrom.b + (cTo.b - cFrom.b) * fProgress, cFrom.a + (cTo.a - cFrom.a) * fProgress);
                if (m_bAlphaOnly)
                {
                    m_vTargets[i].SetColorAlpha(cValue.a);
                }
                else
                {
                    m_vTargets[i].Color = cValue;
                }
            }
        }

        /// <summary>
        /// Step halts the fade only once every target is gone.
        /// </summary>
        protected override bool IsSubjectAlive()
        {
            for (int i = 0; i < m_vTargets.Length; i++)
            {
                if (IsAlive(m_vTargets[i]))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
