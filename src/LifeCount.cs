/*
 * Shows the energy count when the object is enabled and, each frame, the time left until the next
 * refill as minutes:seconds.
 */
using System;
using UnityEngine;

public class LifeCount : MonoBehaviour
{
	[SerializeField]
	private tk2dTextMesh m_pTimeRemaining;

	[SerializeField]
	private tk2dTextMesh m_pNumLives;

	protected virtual void OnEnable()
	{
		if (m_pNumLives != null)
		{
			this.m_pNumLives.text = PlayerStatus.Instance.GetEnergy().ToString();
		}
	}

	protected virtual void Update()
	{
		if (this.m_pTimeRemaining != null)
		{
			TimeSpan t = RenrenorTimerUtility.GetServerTimeDate() - PlayerStatus.Instance.GetLastEnergyRefillDate();
			TimeSpan timeSpan = new TimeSpan(0, 0, (int)PlayerStatus.Instance.GetRemainingTimeEnergyFill());
            // Minutes come from the total seconds, so they do not wrap at an hour: 3725 seconds
            // shows as 62:05.
            string text = string.Format("{0:D2}:{1:D2}", (int)timeSpan.TotalSeconds / 60, timeSpan.Seconds);
			this.m_pTimeRemaining.text = text;  
		}
	}
}
