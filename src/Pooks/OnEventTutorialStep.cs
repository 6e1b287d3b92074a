/*
 * Click step that may show after a named event has fired; it subscribes lazily on the first
 * CanShow call and resets on disable so the next use subscribes again.
 */
using UnityEngine;
using System;
using Solmevio.Trigger;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// This step shows when a specified event is fired.
	/// </summary>
	public class OnEventTutorialStep : TutorialClickStep
	{
		[SerializeField]
		string m_sEventType;

		[SerializeField]
		int m_iTriggerCount = 1;

		bool m_bCanShow;
		
		bool m_bStarted;
		
		public override bool CanShow()
		{
			if (!m_bStarted)
			{
				var eventType = (PooksGameEvents)Enum.Parse(typeof(PooksGameEvents), m_sEventType);
				
				// The serialized trigger count is handed to the trigger manager together with the
				// handler.
				PooksRenrenorTriggerManager.AddEvent(eventType,OnEvent, m_iTriggerCount);

				m_bStarted = true;
			}

			return m_bCanShow;
		}

		private void OnEvent(RenrenorTriggerEvent obj)
		{
			m_bCanShow = true;
		}
		
		public override void OnDisable()
		{
			base.OnDisable ();
			
			var eventType = (PooksGameEvents)Enum.Parse(typeof(PooksGameEvents), m_sEventType);
			
			PooksRenrenorTriggerManager.RemoveEvent(eventType,OnEvent);

			// Clearing both flags makes the next CanShow subscribe afresh and wait for a new
			// firing instead of showing at once.
			m_bCanShow = false;
			m_bStarted = false;
		}
	}
}
