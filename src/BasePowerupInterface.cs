/*
 * Base for pooled powerup visuals: Start caches the GameObject, and DestroySpawned, a trigger
 * handler for subclasses, recycles it through ObjectPool.
 */
using Solmevio.Trigger;
using UnityEngine;

public class BasePowerupInterface : MonoBehaviour
{
	protected Transform m_pTransform = null;
	protected GameObject m_pGameObject = null;
	
	public void Start ()
	{
		m_pGameObject = gameObject;
		m_pTransform = transform;
	}
	
	protected void DestroySpawned( Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent )
	{
		ObjectPool.Recycle( m_pGameObject );
	}
}
