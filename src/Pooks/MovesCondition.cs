/*
 * Loss condition on a move limit: construction hides an active Clock, and the player loses once
 * the move count reaches the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class MovesCondition : Condition
	{
		public int MovesTarget
		{
			get;
			private set;
		}
		public MovesCondition(int movesTarget) : base(ConditionId.MOVES_CONDITION)
		{
			this.MovesTarget = movesTarget;
			Clock clock = UnityEngine.Object.FindObjectOfType<Clock>();
			if (clock != null && clock.gameObject.activeSelf)
			{
				clock.gameObject.SetActive(false);
			}
		}
		public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, int numberOfMoves, float currentTime, out string sLoseReason)
		{
			// Example: a target of 20 means the check on 20 moves reports LOSE_BY_MOVES, while 19
			// does not.
			if (numberOfMoves >= this.MovesTarget)
			{
				sLoseReason = "LOSE_BY_MOVES";
				return true;
			}
			sLoseReason = string.Empty;
			return false;
		}
	}
}
