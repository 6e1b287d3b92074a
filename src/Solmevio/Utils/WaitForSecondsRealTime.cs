using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// Yields for a number of real seconds, unaffected by Time.timeScale.
    /// </summary>
    public class WaitForSecondsRealTime : CustomYieldInstruction
    {
        protected float m_fEndTime;

        public WaitForSecondsRealTime(float fSeconds)
        {
            m_fEndTime = Time.realtimeSinceStartup + fSeconds;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_fEndTime; }
        }
    }
}
