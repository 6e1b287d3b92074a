/*
 * Time powerup for levels with a time condition: activation lowers GameBoard.CurrentTime by one
 * per step, m_iExtraTime times over about one second, clamped at zero.
 */
using System.Collections;
using UnityEngine;
using Gartetec;

namespace Pooks
{	
	public class ExtraTimePowerup : Powerup
	{
		int m_iExtraTime = 15;
		
		public override string Description
		{
			get
			{
				return base.Description.Replace( "<time_amount>", m_iExtraTime.ToString() );
			}
		}

		#region implemented abstract members of Powerup

		public override void OnEnable()
		{
			base.OnEnable();

			// SecondsToAdd overrides the default of 15 on every enable.
			m_iExtraTime = GameSettingsData.GetInt("SecondsToAdd", m_iExtraTime);
		}

		public override bool IsAvailable( GameModeId eGameModeId )
		{
			if(	GameModeManager.Instance.CurrentCondition != null &&
			   GameModeManager.Instance.CurrentCondition.Id == ConditionId.TIME_CONDITION )
			{
				return base.IsAvailable(eGameModeId);
			}
			
			return false;
		}

		public override bool CanUse ()
		{
			return true;
		}

		public override bool GrantsAnotherChance( string loseReason, GameModeId eGameModeId)
		{
			// Only a loss by time counts.
			return loseReason == "LOSE_BY_TIME";
		}
		
		public override bool GrantsHighscoreRush( string loseReason, GameModeId eGameModeId)
		{
			return loseReason == "LOSE_BY_TIME";
		}

		#endregion
		protected override IEnumerator OnPowerupActivation ()
		{
			float currentTime = GameBoard.Instance.CurrentTime;
			float fTotalTimeAnimation = 1.0f;

			int i = 0;
			while( i < m_iExtraTime )
			{
				currentTime --;
				currentTime = Mathf.Max( 0, currentTime );

				GameBoard.Instance.CurrentTime = currentTime;
				// Once time reaches zero the wait is skipped, so the remaining steps finish in the
				// same frame: from 3, the board shows 2, 1, 0 and then waits no more.
				if( currentTime > 0 )
				{
					yield return new WaitForSeconds( fTotalTimeAnimation/m_iExtraTime );
				}

				i++;
			}

			yield return null;
		}
	}
}
