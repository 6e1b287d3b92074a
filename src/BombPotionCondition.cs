/*
 * Loss condition that scans every board cell and reports a bomb loss as soon as any tile's bomb
 * status has counted down to zero.
 */
using Pooks;
using System.Collections.Generic;

public class BombPotionCondition : Condition
{
	public BombPotionCondition() : base(ConditionId.BOMB_POTION_CONDITION)
	{
	}
	public override bool PlayerLostTheGame(HashSet<Coordinate> combinationsCoordinates, int numberOfMoves, float currentTime, out string sLoseReason)
	{
		for (int i = 0; i < GameBoard.Instance.NumberOfLines; i++)
		{
			for (int j = 0; j < GameBoard.Instance.NumColumns; j++)
			{
				PotionTile potionTile = GameBoard.Instance.LogicalTilesPosition[i, j];
				if (potionTile != null)
				{
					PotionTileBombStatus bombStatus = potionTile.GetComponent<PotionTileBombStatus>();
					// Tiles without a bomb component are skipped; a countdown of 0 or below, e.g.
					// -1, counts as exploded.
					if (bombStatus != null && bombStatus.Countdown <= 0)
					{
						sLoseReason = "LOSE_BY_BOMB";
						return true;
					}
				}
			}
		}
		sLoseReason = string.Empty;
		return false;
	}
}
