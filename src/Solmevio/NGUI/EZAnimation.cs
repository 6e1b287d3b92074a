using UnityEngine;

namespace Solmevio.NGUI
{
    /// <summary>
    /// A tween run by EZAnimator over frames in real (unscaled) time. Given a start and an end,
    /// every mode runs from the start to the end. Given one value, To runs from the current value
    /// to it, From from it back to the current value, and By from the current value by that much.
    /// A negative duration repeats the animation until it is stopped; with pingPong it runs back
    /// and forth, pingPongAmount round trips (0: until stopped), ending where it started.
    /// Stop and _cancel halt it where it is without calling its completion delegate.
    /// </summary>
    public abstract class EZAnimation
    {
        public enum ANIM_MODE
        {
            To,
            From,
            FromTo,
            By,
            // Runs like FromTo.
            Enabled,
            FROM = From
        }

        public enum ANIM_TYPE
        {
            Scale,
            Translate,
            Fade,
            FloatValue,
            FLY
        }

        public enum EASING_TYPE
        {
            Linear,
            QuadraticIn,
            QuadraticOut,
            CubicOut,
            QuarticOut,
            QuarticInOut,
            BackIn,
            BackOut,
            ElasticOut
        }

        /// <summary>
        /// Value at fTime of a change from fStart by fDelta over fDuration.
        /// </summary>
        public delegate float Interpolator(float fTime, float fStart, float fDelta, float fDuration);

        public delegate void CompletionDelegate(EZAnimation anim);

        private const float BACK_OVERSHOOT = 1.70158f;

        public bool pingPong;
        public int pingPongAmount;

        protected object m_pSubject;
        protected ANIM_MODE m_eMode;
        // Whether a start value was given; without one it is read when the animation begins.
        protected bool m_bHasStart;
        protected Interpolator m_delInterpolator;
        protected float m_fDuration;
        protected bool m_bRepeat;
        protected float m_fDelayLeft;
        protected CompletionDelegate m_delOnStart;
        protected CompletionDelegate m_delOnFrame;
        protected CompletionDelegate m_delOnEnd;

        private float m_fElapsed;
        private bool m_bStarted;
        private bool m_bBackwards;
        private int m_iLegs;
        private bool m_bRunning;

        public abstract ANIM_TYPE GetAnimType();

        /// <summary>
        /// Reads the current value and settles the start and end values from the mode.
        /// </summary>
        protected abstract void OnBegin();

        /// <summary>
        /// Sets the subject to the value at fProgress, 0 at the start and 1 at the end (beyond
        /// both for overshooting curves).
        /// </summary>
        protected abstract void Apply(float fProgress);

        /// <summary>
        /// Whether the subject still lives; a subject made of several objects overrides it.
        /// </summary>
        protected virtual bool IsSubjectAlive()
        {
            return IsAlive(m_pSubject);
        }

        /// <summary>
        /// Settles the start and end of a vector animation from the subject's current value: To
        /// ends at the given value, From starts there and ends at the current one, By moves by it.
        /// </summary>
        protected void SettleEnds(Vector3 vCurrent, ref Vector3 vStart, ref Vector3 vEnd)
        {
            switch (m_eMode)
            {
                case ANIM_MODE.From:
                    vStart = vEnd;
                    vEnd = vCurrent;
                    break;
                case ANIM_MODE.By:
                    vStart = vCurrent;
                    vEnd = vCurrent + vEnd;
                    break;
                default:
                    vStart = vCurrent;
                    break;
            }
        }

        public object GetSubject()
        {
            return m_pSubject;
        }

        public bool IsRunning()
        {
            return m_bRunning;
        }

        public void Stop()
        {
            Halt();
        }

        public void _cancel()
        {
            Halt();
        }

        /// <summary>
        /// Jumps to the end value and finishes as if the time had run out.
        /// </summary>
        public void End()
        {
            if (m_bRunning)
            {
                if (!m_bStarted)
                {
                    Begin();
                }
                Apply(1f);
                Finish();
            }
        }

        protected void Setup(object pSubject, ANIM_MODE eMode, bool bHasStart, Interpolator delInterpolator, float fDuration, float fDelay, CompletionDelegate delOnStart, CompletionDelegate delOnFrame, CompletionDelegate delOnEnd)
        {
            m_pSubject = pSubject;
            m_eMode = eMode;
            m_bHasStart = bHasStart;
            m_delInterpolator = delInterpolator != null ? delInterpolator : new Interpolator(linear);
            m_bRepeat = fDuration < 0f;
            m_fDuration = Mathf.Abs(fDuration);
            m_fDelayLeft = fDelay;
            m_delOnStart = delOnStart;
            m_delOnFrame = delOnFrame;
            m_delOnEnd = delOnEnd;
            m_bRunning = true;

            EZAnimator.instance.Add(this);
        }

        /// <summary>
        /// Advances by fDelta seconds. A destroyed subject ends the animation with no callback.
        /// </summary>
        internal void Step(float fDelta)
        {
            if (!m_bRunning)
            {
                return;
            }
            if (!IsSubjectAlive())
            {
                Halt();
                return;
            }

            if (m_fDelayLeft > 0f)
            {
                m_fDelayLeft -= fDelta;
                if (m_fDelayLeft > 0f)
                {
                    return;
                }
                fDelta = -m_fDelayLeft;
                m_fDelayLeft = 0f;
            }

            if (!m_bStarted)
            {
                Begin();
                if (!m_bRunning)
                {
                    return;
                }
            }

            m_fElapsed += fDelta;
            while (m_fElapsed >= m_fDuration)
            {
                if (pingPong)
                {
                    m_iLegs++;
                    if (pingPongAmount > 0 && m_iLegs >= pingPongAmount * 2)
                    {
                        Apply(0f);
                        Finish();
                        return;
                    }
                    m_bBackwards = !m_bBackwards;
                }
                else if (!m_bRepeat)
                {
                    Apply(1f);
                    Finish();
                    return;
                }

                if (m_fDuration <= 0f)
                {
                    // Nothing to repeat over no time.
                    Apply(1f);
                    Finish();
                    return;
                }
                m_fElapsed -= m_fDuration;
            }

            float fTime = m_bBackwards ? m_fDuration - m_fElapsed : m_fElapsed;
            Apply(m_delInterpolator(fTime, 0f, 1f, m_fDuration));

            if (m_delOnFrame != null)
            {
                m_delOnFrame(this);
            }
        }

        private void Begin()
        {
            m_bStarted = true;
            OnBegin();
            if (m_delOnStart != null)
            {
                m_delOnStart(this);
            }
        }

        private void Halt()
        {
            if (m_bRunning)
            {
                m_bRunning = false;
                EZAnimator.instance.Remove(this);
            }
        }

        private void Finish()
        {
            Halt();
            if (m_delOnEnd != null)
            {
                m_delOnEnd(this);
            }
        }

        /// <summary>
        /// True for a live object, a destroyed engine object counting as gone.
        /// </summary>
        protected static bool IsAlive(object pObject)
        {
            Object pEngineObject = pObject as Object;
            return pObject != null && (ReferenceEquals(pEngineObject, null) || pEngineObject != null);
        }

        /// <summary>
        /// Whether the animation works on pObject: the subject itself, an element of a subject
        /// array, or the same game object.
        /// </summary>
        internal bool IsSubject(object pObject)
        {
            if (ReferenceEquals(m_pSubject, pObject))
            {
                return true;
            }

            object[] vSubjects = m_pSubject as object[];
            if (vSubjects != null)
            {
                for (int i = 0; i < vSubjects.Length; i++)
                {
                    if (ReferenceEquals(vSubjects[i], pObject))
                    {
                        return true;
                    }
                }
            }

            GameObject pMine = GetGameObject(m_pSubject);
            return pMine != null && pMine == GetGameObject(pObject);
        }

        private static GameObject GetGameObject(object pObject)
        {
            GameObject pGameObject = pObject as GameObject;
            if (pGameObject != null)
            {
                return pGameObject;
            }
            Component pComponent = pObject as Component;
            return pComponent != null ? pComponent.gameObject : null;
        }

        #region Timing and easing
        public static CustomYieldInstruction WaitDuration(float fSeconds)
        {
            return new WaitForSecondsRealtime(fSeconds);
        }

        public static Interpolator GetInterpolator(EASING_TYPE eType)
        {
            switch (eType)
            {
                case EASING_TYPE.QuadraticIn: return quadraticIn;
                case EASING_TYPE.QuadraticOut: return quadraticOut;
                case EASING_TYPE.CubicOut: return cubicOut;
                case EASING_TYPE.QuarticOut: return quarticOut;
                case EASING_TYPE.QuarticInOut: return quarticInOut;
                case EASING_TYPE.BackIn: return backIn;
                case EASING_TYPE.BackOut: return backOut;
                case EASING_TYPE.ElasticOut: return elasticOut;
                default: return linear;
            }
        }

        public static float linear(float t, float b, float c, float d)
        {
            return c * t / d + b;
        }

        public static float quadraticIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t + b;
        }

        public static float quadraticOut(float t, float b, float c, float d)
        {
            t /= d;
            return -c * t * (t - 2f) + b;
        }

        public static float cubicOut(float t, float b, float c, float d)
        {
            t = t / d - 1f;
            return c * (t * t * t + 1f) + b;
        }

        public static float quarticOut(float t, float b, float c, float d)
        {
            t = t / d - 1f;
            return -c * (t * t * t * t - 1f) + b;
        }

        public static float quarticInOut(float t, float b, float c, float d)
        {
            t /= d / 2f;
            if (t < 1f)
            {
                return c / 2f * t * t * t * t + b;
            }
            t -= 2f;
            return -c / 2f * (t * t * t * t - 2f) + b;
        }

        public static float backIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * ((BACK_OVERSHOOT + 1f) * t - BACK_OVERSHOOT) + b;
        }

        public static float backOut(float t, float b, float c, float d)
        {
            t = t / d - 1f;
            return c * (t * t * ((BACK_OVERSHOOT + 1f) * t + BACK_OVERSHOOT) + 1f) + b;
        }

        public static float elasticOut(float t, float b, float c, float d)
        {
            if (t <= 0f)
            {
                return b;
            }
            t /= d;
            if (t >= 1f)
            {
                return b + c;
            }
            float fPeriod = d * .3f;
            float fShift = fPeriod / 4f;
            return c * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * d - fShift) * (2f * Mathf.PI) / fPeriod) + c + b;
        }
        #endregion
    }
}
