/*
 * Click step for timed stages that may show when the time left falls to a set number of seconds,
 * or after an objective-complete event has arrived.
 */
using UnityEngine;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// This step shows only when few seconds are left
	/// </summary>
	public class CountSecondsTutorialStep : TutorialClickStep
	{
		private bool m_bStarted;
		private bool m_bCanShow;
		
		[SerializeField]
		private float m_fNumSeconds = 5.0f;

		public override bool CanShow()
		{
			if (!m_bStarted)
			{
				PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.ObjectiveComplete,OnObjectiveComplete);
				m_bStarted = true;
			}
			
			if (!m_bCanShow)
			{
				TimeObject timeObject = GameBoard.Instance.TimeObject;
				
				if (timeObject != null)
				{
					// Time left is target minus current, e.g. target 60 and current 56 leave 4,
					// which is at or below the default 5, so the step may show.
					float secondsLeft = timeObject.TimeTarget - GameBoard.Instance.CurrentTime;
					return m_fNumSeconds >= secondsLeft;
				}
				
				// Without a time object the error is logged and the still-false latch is returned.
				Debug.LogError("This tutorial is only for Timed stages");
			}
			
			return m_bCanShow;
		}


		public void OnObjectiveComplete(Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent)
		{
			m_bCanShow = true;
		}
	}
}
