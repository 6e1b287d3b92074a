/*
 * Throttles work to a target rate by measuring unscaled real time since the last accepted tick.
 * MayEndFrame returns true once the interval has passed and, by default, restarts the interval.
 */
using UnityEngine;

namespace Solmevio.NGUI
{
	public sealed class RenrenorTimingChecker
	{
		private float m_fLatestUpdateTime;
		private float m_fUpdateInterval;

		public RenrenorTimingChecker(int iFps = 30)
		{
			UpdateTimer();
			SetFPSRate(iFps);
		}

		public void SetFPSRate(int iFps)
		{
			// For 30 fps the interval is 1/30, about 0.033 s. An iFps of zero gives an infinite
			// float interval, so MayEndFrame then never returns true.
			SetDelayRate(1f / (float)iFps);
		}

		public void SetDelayRate(float fDelay)
		{
			m_fUpdateInterval = fDelay;
		}
		
		public void UpdateTimer()
		{
			m_fLatestUpdateTime = Time.realtimeSinceStartup;
		}
		
		public bool MayEndFrame(bool bAutoUpdate = true)
		{
			float fIntervalTime = Time.realtimeSinceStartup - m_fLatestUpdateTime;
			if (fIntervalTime >= m_fUpdateInterval)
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
}
