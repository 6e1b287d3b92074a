/*
 * On Init, spawns the optional effect prefab as a child placed at this object's position. With no
 * prefab set, Init does nothing.
 */
using UnityEngine;

namespace Pooks
{
	public class UIViewMiniPotionStatus : MonoBehaviour
	{
		[SerializeField] private GameObject m_miniFxPrefab = null;

		//-------------------------------------------------------------------------
		public void Init()
		{
			if(m_miniFxPrefab == null)
			{
				return;
			}

			GameObject pNewFx = Instantiate(m_miniFxPrefab, transform) as GameObject;
			pNewFx.transform.position = transform.position;
		}
	}
}
