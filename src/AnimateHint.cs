/*
 * Returns a spawned hint to the pool when any configured game event fires, subscribing
 * DestroySpawned on enable and removing it on disable.
 */
using Solmevio.Trigger;
using UnityEngine;

public class AnimateHint : BasePowerupInterface
{
	[SerializeField]
	private string[] m_lEventsToDestroyHints = new string[] {};

	public virtual void OnEnable()
	{
		foreach( string sEvent in m_lEventsToDestroyHints )
		{
			// Enum.Parse throws on an unknown name, which stops the loop and leaves the later
			// names unsubscribed.
			PooksGameEvents gameEvent= (PooksGameEvents)System.Enum.Parse( typeof( PooksGameEvents ), sEvent );
			PooksRenrenorTriggerManager.AddEvent( gameEvent, DestroySpawned, 1 );
		}
	}

	public virtual void OnDisable()
	{
		foreach( string sEvent in m_lEventsToDestroyHints )
		{
			PooksGameEvents gameEvent = (PooksGameEvents)System.Enum.Parse( typeof( PooksGameEvents ), sEvent );
			PooksRenrenorTriggerManager.RemoveEvent( gameEvent, DestroySpawned );
		}
	}
}
