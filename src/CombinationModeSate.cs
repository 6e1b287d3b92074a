/*
 * Extends the spawning-tile state. After the base entry runs, each tile combined this turn plays
 * its combine-mode particle effect if its potion value is one of the goal values that Combinations
 * sets.
 */
using LanteNo;
using UnityEngine;

public class CombinationModeSate : Pooks.GameBoardSpawningTileState
{
	public Pooks.PotionValue[] m_vGoals;

	public override void Enter(BaseGameEntity entity)
	{
		base.Enter(entity);

		// Nothing plays when the goals are unset or empty, or when no combination happened this
		// turn.
		if (m_vGoals != null && m_vGoals.Length > 0 && CombinationOccurred())
		{
			foreach (var combTile in gameBoard.CurrentTurnCombinationsPotion)
			{
				Pooks.PotionValue eComb = combTile.PotionValue;
				bool bIsGoal = false;
				
				for (int i = 0; i < m_vGoals.Length; i++)
				{
					if (eComb == m_vGoals[i])
						bIsGoal = true;
				}

				if (bIsGoal)
					combTile.PlayParticleCombineMode();
			}
		}
	}

	private bool CombinationOccurred()
	{
		return (gameBoard.CurrentTurnCombinations != null) && (gameBoard.CurrentTurnCombinations.Count > 0);
	}
}
