/*
 * A lose condition on elapsed time: construction readies the scene's Clock with the target, and
 * the game counts as lost once the current time reaches it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class TimeCondition : Condition
	{
		public TimeCondition( int iTimeTarget ) : base( ConditionId.TIME_CONDITION )
		{
			TimeTarget = iTimeTarget;
			Clock clock = UnityEngine.Object.FindObjectOfType< Clock >();
			if( clock != null )
			{
				if( !clock.gameObject.activeSelf )
					clock.gameObject.SetActive( true );

				clock.Init( TimeTarget );
			}
		}

        public int TimeTarget { get; private set; }

		public override bool PlayerLostTheGame( HashSet<Coordinate> combinationsCoordinates, int numberOfMoves, float currentTime, out string sLoseReason )
		{
			// The bound is inclusive: with target 60, a time of 60 loses with "LOSE_BY_TIME" while
			// 59.9 returns an empty reason.
			if( currentTime >= TimeTarget )
			{
				sLoseReason = "LOSE_BY_TIME";
				return true;
			}

			sLoseReason = string.Empty;
			return false;
		}
	}
}
