/*
 * Moves powerup for levels without a time condition: activation lowers GameBoard.CurrentMoves by
 * one per step, m_iExtraMoves times over about one second, never below zero.
 */
using System.Collections;
using UnityEngine;
using Gartetec;

namespace Pooks
{	
	public class ExtraMovesPowerup : Powerup
	{
		int m_iExtraMoves = 5;

		public override string Description
		{
			get
			{
				return base.Description.Replace( "<move_amount>", m_iExtraMoves.ToString() );
			}
		}

		#region implemented abstract members of Powerup

		public override void OnEnable()
		{
			base.OnEnable();

			// The MovesToAdd setting overrides the default of 5 each time the component is
			// enabled.
			m_iExtraMoves = GameSettingsData.GetInt("MovesToAdd", m_iExtraMoves);
		}

		public override bool IsAvailable( GameModeId eGameModeId )
		{
			// A missing condition makes the powerup unavailable, as does a time condition.
			if( GameModeManager.Instance.CurrentCondition != null &&
				GameModeManager.Instance.CurrentCondition.Id != ConditionId.TIME_CONDITION )
			{
				return base.IsAvailable(eGameModeId);
			}

			return false;
		}

		public override bool CanUse()
		{
			return true;
		}

		public override bool GrantsAnotherChance( string loseReason, GameModeId eGameModeId)
		{
			return loseReason == "LOSE_BY_MOVES" || loseReason == "LOSE_BY_NO_MORE_COMBINATIONS";
		}

		public override bool GrantsHighscoreRush( string loseReason, GameModeId eGameModeId)
		{
			return loseReason == "LOSE_BY_MOVES" || loseReason == "LOSE_BY_NO_MORE_COMBINATIONS";
		}


		protected override IEnumerator OnPowerupActivation()
		{
			int iCurrentMoves = GameBoard.Instance.CurrentMoves;
			float fTotalTimeAnimation = 1.0f;

			// With CurrentMoves 12 and 5 steps, the board shows 11, 10, 9, 8, 7 with 0.2 s between
			// steps; a setting of 0 skips the loop.
			int i = 0;
			while( i < m_iExtraMoves )
			{
				iCurrentMoves --;
				iCurrentMoves = Mathf.Max( 0, iCurrentMoves );

				GameBoard.Instance.CurrentMoves = iCurrentMoves;

				yield return new WaitForSeconds( fTotalTimeAnimation/m_iExtraMoves );

				i++;
			}

			yield return null;
		}

		#endregion
	}
}
