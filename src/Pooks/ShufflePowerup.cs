/*
 * Rearranges the board by swapping every cell with a randomly chosen cell. Movable tiles play
 * their spawn animation first, then there is a quarter-second wait, the swaps, the animation again
 * with false, and a final quarter-second wait. The board reference is taken in OnEnable, so
 * activation relies on that having run.
 */
using System;
using System.Collections;

using UnityEngine;


namespace Pooks
{
	public class ShufflePowerup : Powerup 
	{
		GameBoard m_pGameboard;

		public override void OnEnable()
		{
			base.OnEnable();
			m_pGameboard = GameBoard.Instance;
		}

		protected override IEnumerator OnPowerupActivation()
		{
			yield return StartCoroutine(Shuffle());
		}

		IEnumerator Shuffle()
		{
			// Play spawn animation of all Potions
			for (int line = 0; line < m_pGameboard.NumberOfLines; ++line) 
			{
				for (int col = 0; col < m_pGameboard.NumberOfColumns; ++col) 
				{
					PotionTile potionTile = m_pGameboard.LogicalTilesPosition[line, col];
					
					// Only movable tiles animate, but the swaps below visit every cell.
					if (potionTile != null && potionTile.IsMovable())
					{
						potionTile.PlaySpawnAnimation(true);
					}
				}
			}
			
			yield return new WaitForSeconds(0.25f);

			// Suffling 
			for (int line = 0; line < m_pGameboard.NumberOfLines; ++line) 
			{
				for (int col = 0; col < m_pGameboard.NumberOfColumns; ++col) 
				{
					// Each cell, in order, swaps with a uniformly random cell, possibly itself;
					// e.g. a 2x2 board gets four swaps.
					int rndLine = UnityEngine.Random.Range(0, m_pGameboard.NumberOfLines);
					int rndCol = UnityEngine.Random.Range(0, m_pGameboard.NumberOfColumns);
					
					m_pGameboard.Swap(new Coordinate(rndLine, rndCol), new Coordinate(line, col));
				}
			}

			// Play unspawn animation of all Potions
			for (int line = 0; line < m_pGameboard.NumberOfLines; ++line) 
			{
				for (int col = 0; col < m_pGameboard.NumberOfColumns; ++col)
				{
					PotionTile potionTile = m_pGameboard.LogicalTilesPosition[line, col];
					
					if (potionTile != null && potionTile.IsMovable())
					{
						potionTile.PlaySpawnAnimation(false);
					}
				}
			}
			
			yield return new WaitForSeconds(0.25f);
		}
	}
}
