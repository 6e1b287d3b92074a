/*
 * Shows the local player's next scheduled powerup and how many turns remain, refreshed in Update
 * whenever a NetworkTimeCooldown of 0.2 is not in cooldown. Init runs on the board-init event;
 * outside network mode it creates no timer, so Update never refreshes. An internal wait-animation
 * event plays the powerup parent's Animation for a used powerup, then fires an internal finish
 * event. Polling pauses while that animation handle is set.
 */
using System;
using System.Collections;

using UnityEngine;

using Solmevio.Utils;
using Solmevio.Trigger;
using Gartetec.Networking;

namespace Pooks.Networking
{
	public class UIUpcomingPowerup : AutoReferenceMonoBehaviour
	{
		[SerializeField][Tooltip("What to show when there are upcoming powerups")]
		protected UIRenrenorToggledObjects m_toggleNextPopwerup;
		
		[SerializeField]
		protected Transform m_tPowerupParent;

		[SerializeField]
		protected tk2dTextMesh m_labelRemainingTurns;
		
		[SerializeField]
		protected PowerupSprite m_pSpriteClone;
		
		protected GameNetworkPlayer m_pPlayer;
		
		protected NetworkTimeCooldown m_pTimerUpdate;
		
		protected PowerupSchedule m_pCurrentPowerup;
		
		protected Coroutine m_pUsePowerupAnimation;
		
		private bool m_bUsePowerupAnimationRunning;
		
		protected void Start()
		{
			// Starts after GameBoard.Start
			RenrenorTriggerManager.AddEvent( PooksGameEvents.OnGameBoardInit, (RenrenorTriggerEvent obj) => { Init(); }, 1 );
		}
		
		protected void Update()
		{
			// A timer exists only in network mode. Skipping updates during the use animation keeps
			// the sprite from being replaced while it plays.
			if( m_pTimerUpdate != null && !m_pTimerUpdate.IsInCooldown() && !IsAnimatingUse() )
			{
				GameNetworkPlayer pPlayer = GameNetworkPlayer.GetLocalPlayer();
				if( pPlayer != null )
				{
					// Powerup state update
					PowerupSchedule pNext = pPlayer.GetNextUpcomingPowerup();
					// This is a reference comparison: a different schedule object rebuilds the
					// whole display, while the same one only refreshes the turn count.
					if( m_pCurrentPowerup != pNext )
					{
						SetUpcomingPowerup( pNext );
					}
					else
					{
						UpdatePowerupState();
					}
				}
			}
		}
		
		protected void OnDestroy()
		{
			RenrenorTriggerManager.RemoveEvent(this);
		}
		
		protected void UpdatePowerupState()
		{
			if( m_pCurrentPowerup != null && m_labelRemainingTurns != null )
			{
				// Remaining turns are derived from the board's current move count.
				int iTurnRemaining = m_pCurrentPowerup.GetRemainingTurn( GameBoard.Instance.CurrentMoves );
				m_labelRemainingTurns.text = iTurnRemaining.ToString();
			}
		}
		
		protected void SetUpcomingPowerup( PowerupSchedule pNext )
		{
			m_pCurrentPowerup = pNext;
			
			// The sprite is reset to None first, so a schedule with Hidden or any other visibility
			// never keeps the previous powerup's icon.
			if( m_pSpriteClone != null )
			{
				m_pSpriteClone.SetPowerupType( PowerupType.None );
			}
			
			if( pNext == null )
			{
				if( m_toggleNextPopwerup != null )
					m_toggleNextPopwerup.SetToggle( false );
			}
			else
			{
				PowerupType eType = pNext.m_ePowerupType;
				
				if( m_pSpriteClone != null )
				{
					if( pNext.m_eVisibility == PowerupVisibility.Visible )
					{
						m_pSpriteClone.SetPowerupType( eType );
					}
					else if( pNext.m_eVisibility == PowerupVisibility.Hidden )
					{
						m_pSpriteClone.SetHidden();
					}
					
					Transform tPowerup = m_pSpriteClone.transform;
					// Pops the parent from zero to full scale over 1.25 with elastic easing each
					// time a new schedule is shown.
					Solmevio.NGUI.AnimateScale.Do( m_tPowerupParent.gameObject, Solmevio.NGUI.EZAnimation.ANIM_MODE.From, Vector3.zero, Vector3.one, Solmevio.NGUI.EZAnimation.elasticOut, 1.25f, 0, null, null );
				}
				
				if( m_toggleNextPopwerup != null )
					m_toggleNextPopwerup.SetToggle( true );
			}
			
			UpdatePowerupState();
		}
		
		protected void Init()
		{
			// The display is cleared before the mode check, so outside network mode nothing is
			// shown.
			SetUpcomingPowerup(null);
			
			if( !PooksUtility.IsNetworkMode() )
			{
				return;
			}
			
			m_pTimerUpdate = new NetworkTimeCooldown( 0.2f );
			RenrenorTriggerManager.AddEvent("_Internal_Powerup_WaitAnimation", OnWaitPowerupAnimation );
		}
		
		protected void OnWaitPowerupAnimation( RenrenorTriggerEvent pEvent )
		{
			Powerup pPowerup = pEvent.GetParam<Powerup>(0);
			
			m_pUsePowerupAnimation = null;
			
			if( pPowerup != null )
			{
				// The flag is set before StartCoroutine because the coroutine runs at once up to
				// its first yield. If it ends without yielding (no parent or no Animation), it
				// clears the flag, the handle is not stored, and IsAnimatingUse stays false.
				m_bUsePowerupAnimationRunning = true;
				Coroutine pRoutine = StartCoroutine( AnimatePowerupUse( pPowerup ) );
				// The coroutine may already have finished on this same call.
				if( m_bUsePowerupAnimationRunning )
				{
					m_pUsePowerupAnimation = pRoutine;
				}
			}
			else
			{
				TriggerFinishAnimation();
			}
		}
		
		protected bool IsAnimatingUse()
		{
			return m_pUsePowerupAnimation != null;
		}
		
		protected IEnumerator AnimatePowerupUse( Powerup pPowerup )
		{
			if( m_tPowerupParent != null )
			{
				Animation pAnimation = m_tPowerupParent.GetComponent<Animation>();
				if( pAnimation != null )
				{
					pAnimation.Play();
					
					if( m_pSpriteClone != null )
					{
						// Shows the powerup that was actually used while the animation plays.
						// Afterwards the animation is reset and the display is cleared until
						// Update picks up the next schedule.
						m_pSpriteClone.SetPowerupType( pPowerup.Type );
					}
					
					while( pAnimation.isPlaying )
					{
						// Wait until the animation is done
						yield return null;
					}
					
					PooksUtility.ResetAnimation( pAnimation );
					SetUpcomingPowerup(null);
				}
			}
			
			// The finish event fires on every path, so whoever waits on it is released even when
			// nothing was animated.
			TriggerFinishAnimation();
			
			m_bUsePowerupAnimationRunning = false;
			m_pUsePowerupAnimation = null;
		}
		
		protected void TriggerFinishAnimation()
		{
			RenrenorTriggerManager.TriggerEvent("_Internal_Powerup_OnFinishAnimation");
		}
	}
}
