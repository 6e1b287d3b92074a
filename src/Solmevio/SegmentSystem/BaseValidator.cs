using Solmevio.Utils;
using UnityEngine;

namespace Solmevio.SegmentSystem
{
    /// <summary>
    /// A rule over one value: it holds when the value meets a validation text (see
    /// RenrenorGeneralUtility.IsValueInValidation). With a cooldown, a result is reused for that
    /// many seconds instead of reading the value again.
    /// </summary>
    public abstract class BaseValidator
    {
        protected float m_fCooldown;
        protected float m_fLastCheckTime;
        protected string m_sLastValidation;
        protected bool m_bLastResult;

        public abstract object GetValue();

        public void SetCooldown(float fCooldown)
        {
            m_fCooldown = fCooldown;
        }

        public bool IsInSegment(string sValidation)
        {
            float fNow = Time.realtimeSinceStartup;
            if (m_sLastValidation != null && m_sLastValidation == sValidation && fNow - m_fLastCheckTime < m_fCooldown)
            {
                return m_bLastResult;
            }

            m_bLastResult = RenrenorGeneralUtility.IsValueInValidation(GetValue(), sValidation);
            m_sLastValidation = sValidation;
            m_fLastCheckTime = fNow;
            return m_bLastResult;
        }
    }
}
