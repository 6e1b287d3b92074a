/*
 * Game mode whose goal is a set number of combinations for each target potion value. The
 * constructor turns (value, count) vectors into required and achieved tallies and sets the
 * progress bar objective. UpdateGameMode and UndoProgress move the achieved tallies and the bar up
 * and down per combination, and PlayerWinTheGame checks every tally. It also swaps the spawning
 * state for CombinationModeSate carrying the goal values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pooks
{
	public class Combinations : GameMode
	{
		private int previousCombinations;
		/// <summary>
		/// Required combinations per goal value, taken from each vector's y.
		/// </summary>
		private Dictionary<PotionValue, int> combinationAmountPairs;
		/// <summary>
		/// Combinations achieved so far per goal value; it has the same keys as the required
		/// dictionary.
		/// </summary>
		private Dictionary<PotionValue, int> combinationAmountMatches;
		/// <summary>
		/// Sum of all required counts, used as the progress denominator.
		/// </summary>
		private int numberOfNeededMatches;
		private int numberOfMatches;
		private int ammountOfCombinations;
		/// <summary>
		/// Goal values in input order, handed to CombinationModeSate.
		/// </summary>
		protected PotionValue[] m_vGoalKeys;

		public Combinations(List<Vector2> combinationAmoutPairs)
			: base(GameModeId.COMBINATIONS)
		{
			combinationAmountPairs = new Dictionary<PotionValue, int>();
			combinationAmountMatches = new Dictionary<PotionValue, int>();
			numberOfMatches = 0;
			m_vGoalKeys = new PotionValue[combinationAmoutPairs.Count];

			int i = 0;
			// Example: (8,3) and (16,2) give VALUE_8 needing 3 and VALUE_16 needing 2, a total of
			// 5. A repeated value makes Dictionary.Add throw, and this includes two inputs that
			// both map to the VALUE_2 fallback, such as 2 and 3.
			foreach (var vect in combinationAmoutPairs)
			{
				PotionValue combinationValue = IntToPotionValue((int)vect.x);
				combinationAmountPairs.Add(combinationValue, (int)vect.y);
				combinationAmountMatches.Add(combinationValue, 0);
				numberOfNeededMatches += (int)vect.y;
				m_vGoalKeys[i++] = combinationValue;
			}
			ammountOfCombinations = numberOfNeededMatches;
			Singleton<ProgressBar>.Instance.ObjectiveGoal = numberOfNeededMatches;
		}

		public void UpdateGameMode(List<PotionValue> combinationsThisTurn)
		{
			// Each combination of a goal value counts once, with no cap at its required count, so
			// surplus matches still raise numberOfMatches and the bar.
			foreach (var combination in combinationsThisTurn)
			{
				if (combinationAmountMatches.ContainsKey(combination))
				{
					combinationAmountMatches[combination]++;
					numberOfMatches++;
					SoundManager.PlayGoal();

					Singleton<ProgressBar>.Instance.UpdateActualProgress(numberOfMatches);
				}
			}
		}

        public void UndoProgress(List<PotionValue> combinationsThisTurn)
        {
            // Mirrors UpdateGameMode; a null list leaves progress unchanged.
            if(combinationsThisTurn == null)
				return;

            foreach (var combination in combinationsThisTurn)
            {
                if (combinationAmountMatches.ContainsKey(combination))
                {
                    combinationAmountMatches[combination]--;
                    numberOfMatches--;

                    Singleton<ProgressBar>.Instance.UpdateActualProgress(numberOfMatches);
                }
            }
        }

        /// <summary>
        /// Won only when every goal value has reached its required count; an empty goal list is an
        /// immediate win.
        /// </summary>
        public override bool PlayerWinTheGame()
        {

            foreach (var combPotion in combinationAmountPairs.Keys)
            {
                if (combinationAmountMatches[combPotion] < combinationAmountPairs[combPotion])
                    return false;
            }
            return true;
        }

		public override float GetProgress()
		{
			return (float)numberOfMatches / (float)numberOfNeededMatches;
		}

		/// <summary>
		/// Maps the numbers 2 to 16384 to their enum members; any other number, e.g. 3, falls back
		/// to VALUE_2.
		/// </summary>
		private PotionValue IntToPotionValue(int potionValue)
		{
			switch (potionValue)
			{
				case 2:
					return PotionValue.VALUE_2;
				case 4:
					return PotionValue.VALUE_4;
				case 8:
					return PotionValue.VALUE_8;
				case 16:
					return PotionValue.VALUE_16;
				case 32:
					return PotionValue.VALUE_32;
				case 64:
					return PotionValue.VALUE_64;
				case 128:
					return PotionValue.VALUE_128;
				case 256:
					return PotionValue.VALUE_256;
				case 512:
					return PotionValue.VALUE_512;
				case 1024:
					return PotionValue.VALUE_1024;
				case 2048:
					return PotionValue.VALUE_2048;
				case 4096:
					return PotionValue.VALUE_4096;
				case 8192:
					return PotionValue.VALUE_8192;
				case 16384:
					return PotionValue.VALUE_16384;
				default:
					return PotionValue.VALUE_2;
			}
		}

		public Dictionary<PotionValue, int> CombinationAmountPairs
		{
			get { return combinationAmountPairs;}
		}

		public Dictionary<PotionValue, int> CombinationAmountMatches
		{
			get { return combinationAmountMatches; }
		}

		public override int GetGoal()
		{
			return ammountOfCombinations;
		}

		/// <summary>
		/// Returns the first key found whose required count is above zero, or VALUE_2 when none is.
		/// </summary>
		public PotionValue GetPotionValueGoal()
		{
			PotionValue eGoal = PotionValue.VALUE_2;

			foreach (var eTarget in combinationAmountPairs)
			{
				if (eTarget.Value > 0)
				{
					eGoal = eTarget.Key;
					break;
				}
			}
			return eGoal;
		}

		public override LanteNo.State OverridesState(LanteNo.State pState)
		{
			if (pState is GameBoardSpawningTileState)
				pState = new CombinationModeSate {m_vGoals = GetPotionValueGoalAll()};

			return pState;
		}

		public PotionValue[] GetPotionValueGoalAll()
		{
			return m_vGoalKeys;
		}
	}
}
