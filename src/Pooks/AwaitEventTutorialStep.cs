/*
 * Tutorial step that completes once a chosen game event fires: enabling it clears the completion
 * flag and subscribes a handler for the PooksGameEvents member named by the serialized string, the
 * handler sets the flag that IsComplete reports, and disabling unsubscribes that handler.
 */
using UnityEngine;
using System;
using Solmevio.Trigger;

using Object = UnityEngine.Object;

namespace Pooks
{
	/// <summary>
	/// After becoming visible, this step waits for a specific event to become invisible (complete).
	/// </summary>
	public class AwaitEventTutorialStep : TutorialStep
	{
		[SerializeField]
		string m_sEventType;
		
		bool m_bComplete;
		
		public override void OnEnable ()
		{
			base.OnEnable ();
			
			m_bComplete = false;

			// Enum.Parse throws if the string names no PooksGameEvents member, so the inspector
			// value must match a member name exactly.
			var eventType = (PooksGameEvents)Enum.Parse(typeof(PooksGameEvents), m_sEventType);
			
			PooksRenrenorTriggerManager.AddEvent(eventType,OnEvent, 1);
		}

		private void OnEvent(RenrenorTriggerEvent obj)
		{
			m_bComplete = true;
		}

		public override void OnDisable()
		{
			var eventType = (PooksGameEvents)Enum.Parse(typeof(PooksGameEvents), m_sEventType);
			
			PooksRenrenorTriggerManager.RemoveEvent(eventType,OnEvent);
		}
		
		public override bool IsComplete()
		{
			return m_bComplete;
		}
	}
}
