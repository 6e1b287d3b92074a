/*
 * Implements a game mode in which turns without a combination can make the board remove tiles
 * instead of spawning new ones. PlayerLostTheGame keeps a counter of consecutive turns without a
 * combination. GetNumRemoves reads that counter when OverridesState swaps the board's spawning
 * state for a GiveAndTakeModeState. The game is lost on a turn with no combination once at most
 * one movable tile is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Pooks;

public class GiveAndTake : GameMode
{
	int m_iScoreTarget;
	int m_iNumSpawns					= 1;
	int m_iNumRemoves					= 1;

	/// <summary>
	/// Rises by one on each turn without a combination and wraps back to 1 after reaching
	/// m_iMaxTurnsWithoutCombination; a turn with a combination resets it to 0.
	/// </summary>
	int m_iTurnsWithoutCombination;
	int m_iMaxTurnsWithoutCombination;

	public GiveAndTake(int iScoreTarget, int iNumSpawns = 1, int iNumRemoves = 1, int iMaxTurnsWithoutCombination = 0)
		: base (GameModeId.GIVE_AND_TAKE)
	{

		m_iScoreTarget						= iScoreTarget;
		m_iNumSpawns						= iNumSpawns;
		m_iNumRemoves						= iNumRemoves;

		m_iMaxTurnsWithoutCombination		= iMaxTurnsWithoutCombination;
		m_iTurnsWithoutCombination			= 0;
	}

	public override bool PlayerWinTheGame()
	{
		return true;
	}

	public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
	{
		bool bTheGameEnded					= false;
		// A null list and an empty list both count as a turn without a combination. Trace with a
		// max of 3: the counter goes 0, 1, 2, 3, then back to 1. With the default max of 0 it
		// stays at 1.
		if (combinationsThisTurn == null || combinationsThisTurn.Count <= 0)
		{
			// Has no combination on this turn
			m_iTurnsWithoutCombination						= m_iTurnsWithoutCombination >= m_iMaxTurnsWithoutCombination ? 1 : m_iTurnsWithoutCombination + 1;

			int iNumberOfMovables			= 0;
			for (int i = 0; i < GameBoard.Instance.NumLines; i++)
			{
				for (int j = 0; j < GameBoard.Instance.NumColumns; j++)
				{
					PotionTile pPotionTile			= GameBoard.Instance.LogicalTilesPosition[i,j];
					if (pPotionTile != null && pPotionTile.IsMovable())
					{
						iNumberOfMovables++;
						// The scan stops at the second movable tile, since that is enough to keep
						// playing; the counter has already been updated by then.
						if (iNumberOfMovables > 1)
						{
							sLoseReason			= string.Empty;
							return bTheGameEnded;
						}
					}
				}
			}

			// Reached only on a turn without a combination that has zero or one movable tile.
			bTheGameEnded					= true;
		}
		else
			m_iTurnsWithoutCombination						= 0;

		sLoseReason = bTheGameEnded ? "LOSE_BY_NO_MORE_POTIONS" : string.Empty;

		return bTheGameEnded;
	}

	public override LanteNo.State OverridesState(LanteNo.State pState)
	{
		if (pState is GameBoardSpawningTileState) // GameBoard has just made combinations
		{
			int iNumRemoves = GetNumRemoves();
			// Removals are computed when the swap happens, so they reflect the counter as it
			// stands at that moment.
			pState = new GiveAndTakeModeState(m_iNumSpawns, iNumRemoves);
		}

		return pState;
	}

	int GetNumRemoves()
	{
		// With a max of 3, tiles are removed only while the counter is at 3 or more; with a max of
		// 0 the test always passes.
		if (m_iTurnsWithoutCombination >= m_iMaxTurnsWithoutCombination)
			return m_iNumRemoves;
		else
			return 0;
	}

	public override int GetGoal()
	{
		return m_iScoreTarget;
	}
}
