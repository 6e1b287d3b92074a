/*
 * Animates a float through IFloatValue between two fixed ends: Do stores both and registers
 * through Setup with the start marked as given, so OnBegin has nothing to settle and every mode
 * runs from start to end.
 */
namespace Solmevio.NGUI
{
    /// <summary>
    /// Tweens the value of an IFloatValue from a start to an end.
    /// </summary>
    public class AnimateFloatValue : EZAnimation
    {
        protected float m_fStart;
        protected float m_fEnd;

        public static AnimateFloatValue Do(IFloatValue pSubject, ANIM_MODE eMode, float fStart, float fEnd, Interpolator delInterpolator, float fDuration, float fDelay, CompletionDelegate delOnStart, CompletionDelegate delOnEnd)
        {
            AnimateFloatValue pAnimation = new AnimateFloatValue();
            pAnimation.m_fStart = fStart;
            pAnimation.m_fEnd = fEnd;
            pAnimation.Setup(pSubject, eMode, true, delInterpolator, fDuration, fDelay, delOnStart, null, delOnEnd);
            return pAnimation;
        }

        public override ANIM_TYPE GetAnimType()
        {
            return ANIM_TYPE.FloatValue;
        }

        protected override void OnBegin()
        {
        }

        /// <summary>
        /// Linear between the ends, so 0 to 10 at progress 0.5 gives 5; overshooting curves push
        /// the value past the end.
        /// </summary>
        protected override void Apply(float fProgress)
        {
            ((IFloatValue)m_pSubject).Value = m_fStart + (m_fEnd - m_fStart) * fProgress;
        }
    }
}
