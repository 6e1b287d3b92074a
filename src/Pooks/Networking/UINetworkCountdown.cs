/*
 * Shows the PvP countdown label, driven by OnGameCountdown trigger events whose first parameter is
 * the current count. Each event sets the label text from the string table. Counts 1 to 3 play a
 * short zoom-and-fade animation, zero plays a longer final animation, and counts above 3 hide the
 * label. The handler is registered only when a label is assigned, and OnDestroy removes all of
 * this object's events.
 */
using System;
using System.Collections;

using UnityEngine;

using Solmevio.Utils;
using Solmevio.Trigger;
using Solmevio.NGUI;

namespace Pooks.Networking
{
	public class UINetworkCountdown : AutoReferenceMonoBehaviour
	{
		[SerializeField][Header("UINetworkCountdown")]
		protected UIRenrenorLabel m_labelText;
		
		protected void Start()
		{
			// Without a label there is nothing to update, so the handler is not registered at all.
			if( m_labelText != null )
			{
				RenrenorTriggerManager.AddEvent(PooksGameEvents.OnGameCountdown, OnGameCountdown );
			}
		}
		
		protected void OnDestroy()
		{
			RenrenorTriggerManager.RemoveEvent( this );
		}
		
		protected void OnGameCountdown( RenrenorTriggerEvent pEvent )
		{
			if( m_labelText != null )
			{
				int iCount = pEvent.GetParam<int>(0);
				
				string sTemplate = StringTable.GetText("PVP_COUNTDOWN");
				string sText;
				
				// Zero uses the finish text. Any other count replaces the "<Time>" token in the
				// template; for example, count 3 puts "3" in place of the token.
				if( iCount == 0 )
				{
					// Finish
					sText = StringTable.GetText("PVP_COUNTDOWN_FINISH");
				}
				else
				{
					// Other times
					sText = sTemplate.Replace("<Time>", iCount.ToString());
				}
				
				m_labelText.text = sText;
				
				// Counts 1 to 3 animate and stay visible, counts above 3 hide the label, and zero
				// or below plays the final animation.
				bool bActivate = true;
				if( iCount > 0 )
				{
					if( iCount <= 3 )
					{
						AnimateCountdown();
					}
					else
					{
						bActivate = false;
					}
				}
				else
				{
					AnimateGo();
				}
				
				m_labelText.cachedGameObject.SetActive( bActivate );
			}
		}
		
		protected IEnumerator AnimateMessage( float fTotalDuration )
		{
			UIWidget pTarget = m_labelText;
			if( pTarget != null )
			{
				float fIn = 0.15f;
				float fOut = 0.25f;
				// Phases are fractions of the total: 0.15 in, 0.25 out, and the remaining 0.6
				// held. With 0.9 seconds this gives a 0.135 s fade-in, a 0.54 s hold, and a 0.225
				// s fade and shrink.
				float fStay = 1 - (fIn + fOut);
				
				float fDuration = fIn * fTotalDuration;
				ClbFade.DoAlpha( pTarget, EZAnimation.ANIM_MODE.From, 0, 1, EZAnimation.linear, fDuration, 0, null, null );
				
				// The scale-in from 3x runs for twice the fade-in time (0.27 s at 0.9), so it
				// carries on into the hold phase.
				fDuration *= 2;
				AnimateScale.Do( pTarget.cachedGameObject, EZAnimation.ANIM_MODE.From, 3 * Vector3.one, Vector3.one, EZAnimation.quarticInOut, fDuration, 0, null, null );
				
				yield return new WaitForSeconds( fTotalDuration * fStay );
				
				fDuration = fOut * fTotalDuration;
				ClbFade.DoAlpha( pTarget, EZAnimation.ANIM_MODE.To, 0, EZAnimation.linear, fDuration, 0, null, null );
				
				AnimateScale.Do( pTarget.cachedGameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, EZAnimation.linear, fDuration, 0, null, null );
			}
			
			yield break;
		}
		
		protected IEnumerator AnimateFinal( float fTotalDuration )
		{
			UIWidget pTarget = m_labelText;
			if( pTarget != null )
			{
				// With 1.5 seconds, the label fades and grows in from zero over 0.75 s, then fades
				// from 1 to 0 while scaling up to 3x over another 0.75 s.
				float fDuration = fTotalDuration * 0.5f;
				ClbFade.DoAlpha( pTarget, EZAnimation.ANIM_MODE.From, 0, 1, EZAnimation.linear, fDuration, 0, null, null );
				
				AnimateScale.Do( pTarget.cachedGameObject, EZAnimation.ANIM_MODE.From, Vector3.zero, Vector3.one, EZAnimation.cubicOut, fDuration, 0, null, null );
				
				yield return new WaitForSeconds( fDuration );
				
				ClbFade.DoAlpha( pTarget, EZAnimation.ANIM_MODE.From, 1, 0, EZAnimation.linear, fDuration, 0, null, null );
				
				AnimateScale.Do( pTarget.cachedGameObject, EZAnimation.ANIM_MODE.To, 3 * Vector3.one, EZAnimation.quarticInOut, fDuration, 0, null, null );
			}
			
			yield break;
		}
		
		protected void AnimateCountdown()
		{
			StartCoroutine( AnimateMessage( 0.9f ) );
		}
		
		protected void AnimateGo()
		{
			StartCoroutine( AnimateFinal( 1.5f ) );
		}
	}
}
