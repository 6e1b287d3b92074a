/*
 * Base loss condition: holds an identifier and by default never reports a loss, so subclasses
 * override PlayerLostTheGame and, when they keep state, UndoGameMode.
 */
using System.Collections.Generic;

namespace Pooks
{
	public class Condition
	{
		public ConditionId Id
		{
			get;
			protected set;
		}
		private Condition()
		{
		}
		public Condition(ConditionId eId)
		{
			this.Id = eId;
		}
		public virtual bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, int numberOfMoves, float currentTime, out string sLoseReason)
		{
			sLoseReason = string.Empty;
			return false;
		}
		public virtual void UndoGameMode(HashSet<Coordinate> lTurnCoordinates, List<PotionValue> lTurnCombinations, int currentMoves, float currentTime, int iScore)
		{
		}
	}
}
