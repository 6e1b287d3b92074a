/*
 * Implements a mode whose goal is a required count of potions per value on the board at once. Each
 * UpdateGameMode call recounts the board from scratch, capping every value at its required count,
 * and plays feedback on each tile it counts. The capped total goes to the progress bar, and the
 * player wins when every required value reaches its count.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Pooks
{
	public class PotionBoard : GameMode
	{
		Dictionary<PotionValue, int> potionsOnBoard;
		Dictionary<PotionValue, int> currentPotionsOnBoard;

		int numberOfPotionsOnScreen;

		public PotionBoard(Dictionary<PotionValue, int> potionsOnBoard) : base(GameModeId.POTIONS_ON_BOARD)
		{
			this.potionsOnBoard					= new Dictionary<PotionValue, int>();
			currentPotionsOnBoard				= new Dictionary<PotionValue, int>();

			// Keeps a reference to the caller's dictionary, so later changes to it affect this
			// mode.
			this.potionsOnBoard					= potionsOnBoard;

			numberOfPotionsOnScreen				= 0;

			int iGoal							= 0;
			// The goal is the sum of required counts; needing 2 of one value and 3 of another
			// gives 5.
			foreach (int iPotion in potionsOnBoard.Values)
			{
				iGoal							+= iPotion;
			}

			Singleton<ProgressBar>.Instance.ObjectiveGoal			= iGoal;
		}

		public void UpdateGameMode(List<PotionValue> boardPotions, List<PotionTile> potionTiles)
		{
			// Counts are rebuilt on every call, so potions that left the board drop out of the
			// count.
			currentPotionsOnBoard.Clear();
			numberOfPotionsOnScreen						= 0;

			// boardPotions and potionTiles are read by the same index and must line up tile for
			// tile.
			for (int i = 0; i < boardPotions.Count; i++)
			{
				if (potionsOnBoard.ContainsKey(boardPotions[i]))
				{
					// The cap stops the count at the requirement. If 2 of a value are needed and 3
					// are on the board, the count is 2 and only the first two tiles get feedback.
					if (currentPotionsOnBoard.ContainsKey(boardPotions[i]) &&
						currentPotionsOnBoard[boardPotions[i]] < potionsOnBoard[boardPotions[i]])
					{
						currentPotionsOnBoard[boardPotions[i]]++;
						potionTiles[i].ExecutePotionOnBoardFeedback();
					}
					else if (!currentPotionsOnBoard.ContainsKey(boardPotions[i]))
					{
						currentPotionsOnBoard.Add(boardPotions[i], 1);
						potionTiles[i].ExecutePotionOnBoardFeedback();
					}
				}
			}

			foreach(int numberOfCurrentPotions in currentPotionsOnBoard.Values)
			{
				numberOfPotionsOnScreen += numberOfCurrentPotions;
			}

			Singleton<ProgressBar>.Instance.UpdateActualProgress(numberOfPotionsOnScreen);
		}

		public override bool PlayerWinTheGame()
		{
			// An empty requirement dictionary wins at once.
			foreach(PotionValue potionValue in potionsOnBoard.Keys)
			{
				if(!currentPotionsOnBoard.ContainsKey(potionValue))
				{
					return false;
				}
				else if(currentPotionsOnBoard[potionValue] < potionsOnBoard[potionValue])
				{
					return false;
				}
			}

			return true;
		}
	}
}
