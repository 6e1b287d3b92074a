/*
 * Makes a spawned hand move back and forth, and returns it to the pool when any of the configured
 * events fires. OnEnable subscribes the base class's DestroySpawned to each name in
 * m_lEventsToDestroyHands, trying PooksGameEvents first and PooksAnalyticsEvents second, then
 * starts Animate. OnDisable looks names up in the same order and removes the subscriptions.
 */
using System.Collections;
using Solmevio.Trigger;
using UnityEngine;

public class AnimateHand : BasePowerupInterface
{
	[SerializeField]
	private Vector3 m_vMovementDelta = new Vector3(50,50,0);
	[SerializeField]
	private float m_fDuration = 1.0f;
	[SerializeField]
	private EaseType m_eEaseType = EaseType.ExpoInOut;
	[SerializeField]
	private string[] m_lEventsToDestroyHands = new string[] {};

	public virtual void OnEnable()
	{
		foreach( string sEvent in m_lEventsToDestroyHands )
		{

			// A name found in neither enum is only logged and skipped, so a bad entry does not
			// throw out of OnEnable.
			PooksGameEvents? gameEvent = null;
			try{
				gameEvent = (PooksGameEvents)PooksGameEvents.Parse(typeof(PooksGameEvents),sEvent);
			}catch{
				Debug.LogWarning(sEvent + " not found on PooksGameEvents");
			}

			if(gameEvent!=null){
				PooksRenrenorTriggerManager.AddEvent(gameEvent.Value, DestroySpawned, 1);
			}else{
				PooksAnalyticsEvents? renrenorEvent = null;
				try{
					renrenorEvent = (PooksAnalyticsEvents)PooksAnalyticsEvents.Parse(typeof(PooksAnalyticsEvents),sEvent);
					PooksRenrenorTriggerManager.AddEvent(renrenorEvent.Value, DestroySpawned, 1);
				}catch{
					Debug.LogError(sEvent + " not found on PooksAnalyticsEvents either");
				}
			}
		}

		StartCoroutine( Animate() );
	}



	private IEnumerator Animate()
	{
		// Waits one frame, then caches the transform itself rather than relying on Start having
		// run.
		yield return 1;
		m_pTransform = transform;
		// Disabling the component ends the loop only after the current pair of moves finishes.
		while( enabled )
		{
			// Get next position
			Vector3 nextPosition = m_pTransform.position - m_pTransform.TransformDirection(m_vMovementDelta);

			yield return StartCoroutine( Auto.MoveTo( m_pTransform, nextPosition, m_fDuration/2.0f, m_eEaseType ) );

			nextPosition = m_pTransform.position + m_pTransform.TransformDirection(m_vMovementDelta);

			yield return StartCoroutine( Auto.MoveTo( m_pTransform, nextPosition, m_fDuration/2.0f, m_eEaseType ) );
		}

		yield return null;
	}

	public virtual void OnDisable()
	{
		foreach( string sEvent in m_lEventsToDestroyHands )
		{
			PooksGameEvents? gameEvent = null;
			try{
				gameEvent = (PooksGameEvents)PooksGameEvents.Parse(typeof(PooksGameEvents),sEvent);
			}catch{
				Debug.LogWarning(sEvent + " not found on PooksGameEvents");
			}
			
			if(gameEvent!=null){
				PooksRenrenorTriggerManager.RemoveEvent(gameEvent.Value, DestroySpawned);
			}else{
				PooksAnalyticsEvents? renrenorEvent = null;
				try{
					renrenorEvent = (PooksAnalyticsEvents)PooksAnalyticsEvents.Parse(typeof(PooksAnalyticsEvents),sEvent);
				}catch{
					Debug.LogError(sEvent + " not found on PooksAnalyticsEvents either");
				}
				
				if(renrenorEvent!=null){
					PooksRenrenorTriggerManager.RemoveEvent(renrenorEvent.Value, DestroySpawned);
				}
			}
		}
	}
}
