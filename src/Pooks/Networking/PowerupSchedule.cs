/*
 * Holds the data of active powerups, one class counted in turns and one in time, each with a type,
 * a visibility and a helper for what remains.
 */
using UnityEngine;

namespace Pooks.Networking
{
	public class PowerupSchedule
	{
		public PowerupType		m_ePowerupType;
		public int				m_iUsedTurn;		//Kullanıldığı tur
		public int				m_iScheduledTurn;	//Expire olacağı (aktif kalacağı) tur
		public PowerupVisibility m_eVisibility;

		public int GetRemainingTurn( int iCurrentTurn )
		{
			// The result is negative once the turn has passed: scheduled for turn 7 and asked at
			// turn 9 gives -2.
			return (m_iScheduledTurn - iCurrentTurn);
		}
	}

    /// <summary>
    /// Süre bazlı timerlar için
    /// </summary>
	public class PowerupActiveTimer
	{
		public PowerupType		            m_ePowerupType;
		public float							m_fActivationTime;
		public float							m_fDeactivationTime;
		public PowerupVisibility                m_eVisibility;

		public float GetRemainingTime( float fCurrentTime )
		{
			// The result is negative after deactivation.
			return (m_fDeactivationTime - fCurrentTime);
		}
	}
}
