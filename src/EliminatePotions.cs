/*
 * Game mode won by clearing the board while on its last board description. It reports a deadlock
 * loss when no two remaining tiles share a potion value, disables spawning on combine, and routes
 * spawning through the renovate state.
 */
using Pooks;

public class EliminatePotions : GameMode
{
	public EliminatePotions()
		: base(GameModeId.ELIMINATE_POTIONS)
	{

	}

	public override bool PlayerWinTheGame()
	{
		bool playerWon = false;

		// Same win rule as Decomposition: no potions left and the current board index is the last
		// one, e.g. index 1 of 2 descriptions.
		if (GameBoard.Instance.HasNoPotionLeft() && GameBoard.Instance.BoardDescriptions != null)
			playerWon = GameBoard.Instance.BoardDescriptions.Count == GameBoard.Instance.CurrentBoardIndex + 1;
		return playerWon;
	}

    public override bool PlayerLostTheGame(System.Collections.Generic.HashSet<Coordinate> combinationsCoordinates, System.Collections.Generic.List<PotionValue> combinationsThisTurn, int numberOfMoves , float currentTime, out string sLoseReason)
    {
        if (PlayerWinTheGame())
        {
            sLoseReason = "LOSE_BY_MOVES";
            return true;
        }
        if (HasDeadlockOccurred() == true)
        {
            sLoseReason = "LOSE_BY_NO_MORE_COMBINATIONS";
            return true;
        }

        sLoseReason = string.Empty;
        return false;
    }

	/// <summary>
	/// Compares every unordered pair of non-empty cells once and returns false at the first pair
	/// with equal potion values. An empty board, a single tile, or all-distinct values count as a
	/// deadlock.
	/// </summary>
	private bool HasDeadlockOccurred()
	{
		int iNumberOfLines = GameBoard.Instance.NumberOfLines;
		int iNumberOfCols = GameBoard.Instance.NumberOfColumns;
		for (int i = 0; i < iNumberOfLines; i++)
		{
			for (int j = 0; j < iNumberOfCols; j++)
			{
				PotionTile tileCheck = GameBoard.Instance.LogicalTilesPosition[i, j];
				if (tileCheck != null)
				{
					// The search starts just after (i, j) in row-major order and resets the column
					// to 0 for each later row. For example, on a 3-column board, starting from
					// (0,1) it checks (0,2), then (1,0), (1,1), (1,2) and onwards.
					int iSearchForLine = i;
					int iSearchForCol = j + 1;
					for (; iSearchForLine < iNumberOfLines; iSearchForLine++)
					{
						for (; iSearchForCol < iNumberOfCols; iSearchForCol++)
						{
							PotionTile tileToCompare = GameBoard.Instance.LogicalTilesPosition[iSearchForLine, iSearchForCol];
							if (tileToCompare != null && tileCheck.PotionValue == tileToCompare.PotionValue)
							{
								return false;
							}
						}
						iSearchForCol = 0;
					}
				}
			}
		}
		return true;
	}

	public override LanteNo.State OverridesState(LanteNo.State pState)
	{
		if (pState is GameBoardSpawningTileState)
		{
			pState = new GameBoardRenovateState();
		}

		return base.OverridesState(pState);
	}

	/// <summary>
	/// Overrides the base default of true.
	/// </summary>
	public override bool HasSpawnOnCombine()
	{
		return false;
	}
}
