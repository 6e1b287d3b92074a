/*
 * Mode won once the board returns no tiles in FROZEN status; it stores no state of its own and
 * always reports zero progress.
 */
using UnityEngine;

namespace Pooks
{
	public class Unfreeze : GameMode
	{
		public Unfreeze()
			: base (GameModeId.UNFREEZE)
		{
		}

		public override bool PlayerWinTheGame()
		{
			GameBoard pGameBoard					= GameBoard.Instance;

			// Is any frozen tile still on the board?
			PotionTile[] pFrozenPotions				= pGameBoard.GetPotionsWithState(PotionTile.Status.FROZEN);
			if (pFrozenPotions.Length > 0)
				return false;

			return true;
		}

		public override float GetProgress()
		{
			return 0f;
		}
	}
}
