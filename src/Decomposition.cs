/*
 * Game mode won by emptying the board while on the last board description, and lost with no room
 * left when no cell is free. It replaces the board's moving and spawning states with its own.
 */
using System.Collections.Generic;
using Pooks;
using UnityEngine;

public class Decomposition : GameMode
{
	public Decomposition()
		: base(GameModeId.DECOMPOSITION)
	{

	}

	public override bool PlayerWinTheGame()
	{
		bool playerWon = false;

		// A win needs no potions left and the current board to be the last description. For
		// example, with 3 descriptions only index 2 can win; a null description list never wins.
		if (GameBoard.Instance.HasNoPotionLeft() && GameBoard.Instance.BoardDescriptions != null)
			playerWon = GameBoard.Instance.BoardDescriptions.Count == GameBoard.Instance.CurrentBoardIndex + 1;

		return playerWon;
	}

	public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
	{
		if (PlayerWinTheGame())
		{
			sLoseReason = "LOSE_BY_MOVES";
			return true;
		}

		if (!HasEmptySpaces())
		{
			sLoseReason = "LOSE_BY_NO_MORE_ROOM";
			return true;
		}

		sLoseReason = string.Empty;
		return false;
	}

	/// <summary>
	/// Returns true at the first null cell, so a completely filled board means no room.
	/// </summary>
	public bool HasEmptySpaces()
	{
		for (int i = 0; i < GameBoard.Instance.NumberOfLines; i++)
		{
			for (int j = 0; j < GameBoard.Instance.NumberOfColumns; j++)
			{
				if (GameBoard.Instance.LogicalTilesPosition[i, j] == null)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moving states become DecompositionMovingState and spawning states become
	/// GameBoardRenovateState before the base pass-through.
	/// </summary>
	public override LanteNo.State OverridesState(LanteNo.State pState)
	{
		if (pState is GameBoardMovingTilesState)
		{
			pState = new DecompositionMovingState();
		}
		else if(pState is GameBoardSpawningTileState)
		{
			pState = new GameBoardRenovateState();
		}

        return base.OverridesState(pState);
	}
}
