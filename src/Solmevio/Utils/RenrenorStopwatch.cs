using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// Measures real time (Time.realtimeSinceStartup) across Start/Stop runs until Reset.
    /// </summary>
    public class RenrenorStopwatch
    {
        protected float m_fElapsed;
        protected float m_fStartTime;
        protected bool m_bRunning;

        /// <summary>
        /// Starts at once unless bStart is false.
        /// </summary>
        public RenrenorStopwatch(bool bStart = true)
        {
            if (bStart)
            {
                Start();
            }
        }

        public void Start()
        {
            if (!m_bRunning)
            {
                m_fStartTime = Time.realtimeSinceStartup;
                m_bRunning = true;
            }
        }

        public void Stop()
        {
            if (m_bRunning)
            {
                m_fElapsed += Time.realtimeSinceStartup - m_fStartTime;
                m_bRunning = false;
            }
        }

        /// <summary>
        /// Clears the measured time and stops.
        /// </summary>
        public void Reset()
        {
            m_fElapsed = 0f;
            m_bRunning = false;
        }

        /// <summary>
        /// Seconds measured so far, including the current run.
        /// </summary>
        public float GetTimePast()
        {
            if (m_bRunning)
            {
                return m_fElapsed + Time.realtimeSinceStartup - m_fStartTime;
            }
            return m_fElapsed;
        }
    }
}
