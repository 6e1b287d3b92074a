/*
 * Staggers the start times of UI tweens and can give them all one duration. Each time the
 * component is validated in the inspector, UpdateValues walks m_vTweenOrder in order and finds
 * every UITweener under each entry's tweenTarget, including inactive children. It sets each
 * tweener's delay to its position times m_fInterval, and sets its duration to m_fSharedDuration
 * when that is positive.
 */
using UnityEngine;

namespace Solmevio.NGUI {
	public class RenrenorTweenPlaySetting : MonoBehaviour {
					
		[Tooltip("")]
		[SerializeField]
		protected 	UIPlayTween[]	m_vTweenOrder;

		[SerializeField]
		[Delayed]
		protected 	float			m_fInterval;

		[SerializeField]
		[Tooltip("Shared duration for all tweens. when >0, all tweens will have same duration")]
		[Delayed]
		protected 	float			m_fSharedDuration;
		
		[SerializeField]
		[Tooltip("When true, references in tween that are NULL or has no tweeners will not affect the delay function")]
		protected bool				m_bIgnoreNull = true;

		protected void OnValidate(){
			UpdateValues();
		}

		public void UpdateValues(){
			int iOrderCheck	= 0;
			for( int i = 0; i < m_vTweenOrder.Length; i++ ){
				UIPlayTween pTween 		= m_vTweenOrder[i];
				bool bNull				= true;
				if( pTween != null && pTween.tweenTarget != null ){
					UITweener[] vTweeners 	= pTween.tweenTarget.GetComponentsInChildren<UITweener>(true);
					if( vTweeners.Length > 0 ){
						bNull			= false;
						bool bHasChange = false;
						if(m_fInterval > 0 ){
							bHasChange	= true;
							float fDelay = iOrderCheck * m_fInterval;
							System.Array.ForEach(vTweeners, obj => obj.delay = fDelay);
						}
						if( m_fSharedDuration > 0 ){
							System.Array.ForEach(vTweeners, obj => obj.duration = m_fSharedDuration);
						}
					}
				}
				// With m_bIgnoreNull set, an entry that is null or has no tweeners does not use up
				// a position. Example with interval 0.5 and order [A, null, B]: B gets delay 0.5,
				// or 1.0 when the flag is off.
				if( bNull && m_bIgnoreNull ){
					iOrderCheck--;
				}
				iOrderCheck++;
			}
		}
	}

}
