/*
 * Throttles work to a target rate by reporting whether the configured interval has passed since
 * the last reset of a timer based on Time.realtimeSinceStartup.
 */
using UnityEngine;


public sealed class ClbTimingChecker
{
    private float m_fLatestUpdateTime;
    private float m_fUpdateInterval;

    public ClbTimingChecker( int iFps = 30 )
    {
        UpdateTimer();
        SetFPSRate(iFps);
    }

    public void SetFPSRate(int iFps)
    {
        SetDelayRate( 1f / (float)iFps );
    }

    public void SetDelayRate(float fDelay)
    {
        m_fUpdateInterval = fDelay;
    }

    public void UpdateTimer()
    {
        m_fLatestUpdateTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// With the default 30 fps the interval is 1/30 ≈ 0.033 s. Passing false leaves the reset to a
    /// later UpdateTimer call, so the method keeps returning true until then.
    /// </summary>
    public bool MayEndFrame(bool bAutoUpdate = true)
    {
        if ( Time.realtimeSinceStartup - m_fLatestUpdateTime >= m_fUpdateInterval )
        {
            if (bAutoUpdate)
            {
                m_fLatestUpdateTime = Time.realtimeSinceStartup;
            }
            return true;
        }

        return false;
    }
}
