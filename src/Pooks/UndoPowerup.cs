/*
 * Undoes a configured number of moves, then, outside the DECOMPOSITION mode, places two hands on a
 * pair of movable potions of equal value. It listens for EndActivatePowerup and records the move
 * count whenever a powerup of another type finishes, so undo is allowed only after more moves have
 * been made since then. The undo move count and max tiles to match are reread from game settings
 * on each enable.
 */
using System.Collections;

using UnityEngine;
using Gartetec;


namespace Pooks
{
	public class UndoPowerup : Powerup 
	{
		[SerializeField]
		GameObject m_pHand;
		
		int m_iNumberOfMovesOnLastUse;

		[SerializeField]
		int m_iUndoMovements = 1;
		[SerializeField]
		int m_iMaxTilesToMatch = 2;

		public override void OnEnable()
		{
			base.OnEnable();
			
			m_iUndoMovements = GameSettingsData.GetInt("UndoMoves", m_iUndoMovements);
			m_iMaxTilesToMatch = GameSettingsData.GetInt("MaxTilesToMatch", m_iMaxTilesToMatch);
			
			m_iNumberOfMovesOnLastUse = 0;

			PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndActivatePowerup, OnPowerupUsed, 0);
		}
		
		private void OnPowerupUsed(Solmevio.Trigger.RenrenorTriggerEvent renrenorTriggerEvent)
		{
			if (!renrenorTriggerEvent.HasParam<Powerup>(0))
			{
				return;
			}
			
			Powerup pPowerup = renrenorTriggerEvent.GetParam<Powerup>(0);
            
			// Undo's own use is not recorded, so undoing twice in a row is limited only by the
			// move counts.
			if (pPowerup.GetType() != typeof(UndoPowerup))
			{
				m_iNumberOfMovesOnLastUse = GameBoard.Instance.CurrentMoves;
			}
		}

		public override bool CanUse()
		{
			int iCurrentMoves = GameBoard.Instance.CurrentMoves;
			
			// E.g. with 5 current moves, 5 recorded and one undo move, use is refused until a
			// sixth move is made.
			return (iCurrentMoves > 0 && iCurrentMoves > m_iNumberOfMovesOnLastUse && iCurrentMoves >= m_iUndoMovements);
		}

		protected override IEnumerator OnPowerupActivation()
		{
			GameBoard.Instance.StartUndo(m_iUndoMovements);

			if (GameModeManager.Instance.CurrentGameMode.Id != GameModeId.DECOMPOSITION)
			{
				yield return StartCoroutine(ShowCombinations());
			}
		}
		
		IEnumerator ShowCombinations()
		{
			// Waits for the board to finish undoing so the search sees the restored layout.
			while (GameBoard.Instance.IsUndoing)
			{
				yield return null;
			}
			
			PotionTile[,] tiles = GameBoard.Instance.LogicalTilesPosition;
			PotionTile pPotion1;
			PotionTile pPotion2;
			FindTilesToMatch(tiles, out pPotion1, out pPotion2);
			
			if (pPotion1 != null && pPotion2 != null)
			{
				Vector3 position = pPotion1.transform.position;
				position.z = m_pHand.transform.position.z;
				ObjectPool.Spawn(m_pHand, position, m_pHand.transform.rotation);
				
				position = pPotion2.transform.position;
				position.z = m_pHand.transform.position.z;
				ObjectPool.Spawn(m_pHand, position, m_pHand.transform.rotation);
			}
		}
		
		/// <summary>
		/// Scans line by line and stops at the first movable tile that has a match; if none is
		/// found, both outputs end null.
		/// </summary>
		void FindTilesToMatch(PotionTile[,] tiles, out PotionTile p1, out PotionTile p2)
		{
			for (int line = 0; line < GameBoard.Instance.NumberOfLines; line++)
			{
				for (int col = 0; col < GameBoard.Instance.NumberOfColumns; col++)
				{
					PotionTile t = tiles[line, col];
					
					if (t != null && t.IsMovable())
					{
						p1 = t;
						p2 = GetMatch(tiles, t, line, col);
						
						if (p2 != null)
						{
							return;
						}
					}
				}
			}
			
			p1 = null;
			p2 = null;
		}
		
		PotionTile GetMatch(PotionTile[,] tiles, PotionTile tile, int line, int col)
		{
			PotionValue value = tile.PotionValue;
			
			// Looks at the nearest non-empty cell below, then to the right, skipping empty cells;
			// a tile there that is immobile or of another value ends that direction. E.g. equal
			// values at (0,0) and (2,0) with (1,0) empty match.
			for (int l = line + 1; l < GameBoard.Instance.NumberOfLines; l++)
			{
				PotionTile t = tiles[l, col];
				
				if (t != null)
				{
					t = tiles[l, col];

					if (t.IsMovable() && value == t.PotionValue)
					{
						return t;
					}
					break;
				}
			}
			
			for (int c = col + 1; c < GameBoard.Instance.NumberOfColumns; c++)
			{
				PotionTile t = tiles[line, c];
				
				if (t != null)
				{
					t = tiles[line, c];

					if (t.IsMovable() && value == t.PotionValue)
					{
						return t;
					}
					break;
				}
			}

			return null;
		}

        public override void OnDisable()
        {
            PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.EndActivatePowerup, OnPowerupUsed);
			base.OnDisable();
        }

        /// <summary>
        /// Grants another chance only for these five lose reasons, whatever the game mode.
        /// </summary>
        public override bool GrantsAnotherChance(string loseReason, GameModeId eGameModeId)
        {
            return (loseReason == "LOSE_BY_CANDLE" ||
                    loseReason == "LOSE_BY_BOMB" ||
                    loseReason == "LOSE_BY_NO_MORE_ROOM" ||
                    loseReason == "LOSE_BY_DARK_POTION" ||
                    loseReason == "LOSE_BY_SEAL");
        }
    }
}
