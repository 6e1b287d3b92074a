/*
 * Returns this object to ObjectPool whenever the component is disabled.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour
{
	protected void OnDisable()
	{
		ObjectPool.Recycle(base.gameObject);
	}
}
