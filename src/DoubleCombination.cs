/*
 * Game mode whose goal is a score target. It reports a loss when a turn produced no combination
 * and no movable tile holding a potion remains, and it swaps the spawning state for
 * DoubleCombinationsModeState.
 */
using System.Collections.Generic;
using Pooks;
using UnityEngine;

public class DoubleCombination : GameMode
{
	private int m_iScoreTarget;

	public DoubleCombination(int iScoreTarget)
		: base(GameModeId.DOUBLE_COMBINATIONS)
	{
		m_iScoreTarget = iScoreTarget;
	}

	public override bool PlayerWinTheGame()
	{
		return true;
	}

	public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
	{
		bool playerLost = false;
		// A turn with at least one combination is never a loss.
		if (combinationsThisTurn == null || combinationsThisTurn.Count <= 0)
		{
			int iMovablesTiles = 0;
			for (int line = 0; line < GameBoard.Instance.NumLines; line++)
			{
				for (int col = 0; col < GameBoard.Instance.NumColumns; col++)
				{
					Pooks.PotionTile tile = GameBoard.Instance.LogicalTilesPosition[line, col];
					// The first movable tile with a value above zero ends the scan with no loss
					// and an empty reason.
					if (tile != null && tile.IsMovable() &&
						tile.PotionValue > 0)
					{
						iMovablesTiles++;
						if (iMovablesTiles > 0)
						{
							sLoseReason = string.Empty;
							return playerLost;
						}
					}
				}
			}
			{
				playerLost = true;
			}
		}

		// Reached only when the turn had no combination and no qualifying tile was found.
		sLoseReason = playerLost ? "LOSE_BY_NO_MORE_POTIONS" : string.Empty;
		return playerLost;
	}

	/// <summary>
	/// The base OverridesState is not called here.
	/// </summary>
	public override LanteNo.State OverridesState(LanteNo.State pState) 
	{
		if (pState is GameBoardSpawningTileState)
		{
			pState = new DoubleCombinationsModeState(); 
		}
		return pState;
	}

	/// <summary>
	/// Returns the score target given to the constructor.
	/// </summary>
	public override int GetGoal()
	{
		return m_iScoreTarget;
	}
}
