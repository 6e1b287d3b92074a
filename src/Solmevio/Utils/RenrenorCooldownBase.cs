namespace Solmevio.Utils
{
    /// <summary>
    /// A cooldown of a fixed length that starts when it is created and again on every Reset. The
    /// subclasses choose the clock.
    /// </summary>
    public abstract class RenrenorCooldownBase
    {
        protected float m_fCooldown;
        protected double m_dStartTime;

        protected RenrenorCooldownBase(float fCooldown)
        {
            m_fCooldown = fCooldown;
            m_dStartTime = GetTime();
        }

        /// <summary>
        /// The current time of the clock, in seconds.
        /// </summary>
        protected abstract double GetTime();

        public float GetCooldown()
        {
            return m_fCooldown;
        }

        /// <summary>
        /// Starts the cooldown again from now.
        /// </summary>
        public void Reset()
        {
            m_dStartTime = GetTime();
        }

        /// <summary>
        /// Seconds left, 0 once the cooldown has run out.
        /// </summary>
        public float GetRemaining()
        {
            double dRemaining = m_fCooldown - (GetTime() - m_dStartTime);
            return dRemaining > 0 ? (float)dRemaining : 0f;
        }

        public bool IsInCooldown()
        {
            return GetRemaining() > 0f;
        }
    }
}
