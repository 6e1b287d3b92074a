/*
 * Cycles randomly chosen tips through a label while the object is enabled. Enabling starts a
 * looping coroutine that fades the label out, swaps in a new tip and fades it back in; disabling
 * stops that coroutine.
 */
using UnityEngine;
using System.Collections;
using Solmevio.NGUI;
using Pooks;

namespace Gartetec
{
	public class UIViewTips : AutoReferenceMonoBehaviour {
		
		[SerializeField] private UIRenrenorLabel m_tipLabel;
		private TipsData m_pTipsData;
		private float m_fTipDuration = 10f;
		
		private void OnEnable ()
		{
			if (m_pTipsData == null)
			{
				m_pTipsData = new TipsData();
			}
			StartCoroutine(_ShowTips());
		}
		
		private void OnDisable()
		{
			StopAllCoroutines();
		}
		
		public void SetTipDuration (float fDuration)
		{
			m_fTipDuration = fDuration;
		}
		
		private IEnumerator _ShowTips ()
		{
			TipsData.Tip pLastTip = null;
			TweenAlpha pTweenAlpha = m_tipLabel.GetComponent<TweenAlpha>();
			if (pTweenAlpha != null)
			{
				pTweenAlpha.duration = 1;
			}
			
			while (true)
			{
				TipsData.Tip pNewTip = m_pTipsData.GetRandomTip();
				
				// This is just a safegaurd, to really ensure we don't get the same tip back to back
				int iRetry = 3;
				// Allows up to three redraws, so the same tip can still appear twice in a row.
				while (pNewTip == pLastTip && iRetry > 0)
				{
					pNewTip = m_pTipsData.GetRandomTip();
					--iRetry;
				}
				
				if (pTweenAlpha != null)
				{
					pTweenAlpha.PlayReverse();
					yield return new WaitForSeconds(pTweenAlpha.duration);
				}
				
				m_tipLabel.text = pNewTip.GetContent();
				pLastTip = pNewTip;
				
				if (pTweenAlpha != null)
				{
					pTweenAlpha.PlayForward();
					yield return new WaitForSeconds(pTweenAlpha.duration);
				}
				
				// With the fades, the default gives 1 + 1 + (10 - 2) = 10 seconds per tip. Without
				// a TweenAlpha, only the 8-second wait remains.
				yield return new WaitForSeconds(m_fTipDuration - 2);
			}
		}
	}
}
