/*
 * Implements a seal-painting game mode. Blue seals must all be painted to win. Painting any
 * crimson seal loses, and painting every orange seal loses. Each kind keeps a dictionary of
 * coordinate to painted flag and a counter of true flags. UpdateGameMode raises flags for newly
 * painted coordinates and highlights their cells, and UndoGameMode lowers flags whose coordinates
 * are no longer in the given set. Blue counts feed the progress bar.
 */
using System.Collections.Generic;

namespace Pooks
{
	public class PaintBoard : GameMode
	{
		/// <summary>
		/// The counter beside each dictionary must equal its number of true flags; both update
		/// methods change them together.
		/// </summary>
		Dictionary<Coordinate, bool> m_dSealsToMark;
		int		m_iSealsToMarkPainted;

		Dictionary<Coordinate, bool> m_dSealsToAvoidAll;
		int		m_iSealsToAvoidAllPainted;

		Dictionary<Coordinate, bool> m_dSealsToAvoid;
		int		m_iSealsToAvoidPainted;

		public PaintBoard(Dictionary<Coordinate, SealType> dSeals)
			: base (GameModeId.PAINT_BOARD)
		{
			m_iSealsToMarkPainted				= 0;
			m_dSealsToMark						= new Dictionary<Coordinate, bool>();

			m_iSealsToAvoidAllPainted			= 0;
			m_dSealsToAvoidAll					= new Dictionary<Coordinate, bool>();

			m_iSealsToAvoidPainted				= 0;
			m_dSealsToAvoid						= new Dictionary<Coordinate, bool>();

			if (dSeals != null)
			{
				foreach (KeyValuePair<Coordinate, SealType> pSeal in dSeals)
				{
					// Seal types other than these three are not tracked at all.
					switch (pSeal.Value)
					{
						case SealType.BLUE:
						{
							m_dSealsToMark.Add(pSeal.Key, false);
							break;
						}
						case SealType.CRIMSON:
						{
							m_dSealsToAvoid.Add(pSeal.Key, false);
							break;
						}
						case SealType.ORANGE:
						{
							m_dSealsToAvoidAll.Add(pSeal.Key, false);
							break;
						}
					}
				}

				// The progress goal is set only when at least one blue seal exists.
				if (m_dSealsToMark.Count > 0)
					Singleton<ProgressBar>.Instance.ObjectiveGoal				= m_dSealsToMark.Count;
			}
		}

		public void UpdateGameMode(HashSet<Coordinate> lSeals)
		{
			foreach (Coordinate pCoord in lSeals)
			{
				// Already-painted seals fail the flag test, so repeated coordinates never count
				// twice. Once every blue seal is painted, further blue coordinates fall through
				// this branch. Since each coordinate sits in one dictionary, they then change
				// nothing.
				if (!PlayerWinTheGame() && m_dSealsToMark.ContainsKey(pCoord) && !m_dSealsToMark[pCoord])
				{
					m_dSealsToMark[pCoord]				= true;
					GameBoard.Instance.HighlightCell(pCoord);

					m_iSealsToMarkPainted++;
					Singleton<ProgressBar>.Instance.UpdateActualProgress(m_iSealsToMarkPainted);
				}
				else if (m_dSealsToAvoidAll.ContainsKey(pCoord) && !m_dSealsToAvoidAll[pCoord])
				{
					m_dSealsToAvoidAll[pCoord]			= true;
					GameBoard.Instance.HighlightCell(pCoord);

					m_iSealsToAvoidAllPainted++;
				}
				else if (m_dSealsToAvoid.ContainsKey(pCoord) && !m_dSealsToAvoid[pCoord])
				{
					m_dSealsToAvoid[pCoord]				= true;
					GameBoard.Instance.HighlightCell(pCoord);

					m_iSealsToAvoidPainted++;
				}
			}
		}

		public override void UndoGameMode(HashSet<Coordinate> lSeals, List<PotionValue> lCombinationsThisTurn, int iNumberOfMoves, float fCurrentTime, int iScore)
		{
			// Keys are copied to a list first, so the loop can overwrite values without
			// enumerating the dictionary it is changing.
			List<Coordinate> lKeys			= new List<Coordinate>(m_dSealsToMark.Keys);
			foreach (Coordinate pCoord in lKeys)
			{
				// The set lists what is still painted after the undo. A seal that is marked but
				// absent from it is unmarked, and its counter is decremented.
				if (!lSeals.Contains(pCoord) && m_dSealsToMark[pCoord])
				{
					m_dSealsToMark[pCoord]				= false;
					GameBoard.Instance.DisableCellHighlight(pCoord);

					m_iSealsToMarkPainted--;
					Singleton<ProgressBar>.Instance.UpdateActualProgress(m_iSealsToMarkPainted);
				}
			}

			lKeys			= new List<Coordinate>(m_dSealsToAvoidAll.Keys);
			foreach (Coordinate pCoord in lKeys)
			{
				if (!lSeals.Contains(pCoord) && m_dSealsToAvoidAll[pCoord])
				{
					m_dSealsToAvoidAll[pCoord]			= false;
					GameBoard.Instance.DisableCellHighlight(pCoord);

					m_iSealsToAvoidAllPainted--;
				}
			}

			lKeys			= new List<Coordinate>(m_dSealsToAvoid.Keys);
			foreach (Coordinate pCoord in lKeys)
			{
				if (!lSeals.Contains(pCoord) && m_dSealsToAvoid[pCoord])
				{
					m_dSealsToAvoid[pCoord]				= false;
					GameBoard.Instance.DisableCellHighlight(pCoord);

					m_iSealsToAvoidPainted--;
				}
			}
		}

		/// <summary>
		/// With no blue seals this reports a win on every call.
		/// </summary>
		public override bool PlayerWinTheGame()
		{
			if (m_dSealsToMark != null && m_dSealsToMark.Count > 0)
				return (m_iSealsToMarkPainted >= m_dSealsToMark.Count);

			return true;
		}

		public override bool PlayerLostTheGame(HashSet<Coordinate> lSeals, List<PotionValue> combinationsThisTurn, int numberOfMoves, float currentTime, out string sLoseReason)
		{
			bool bLoseTheGame				= false;
			sLoseReason = string.Empty;

			if (m_dSealsToAvoid != null && m_dSealsToAvoid.Count > 0)
			{
				// A single painted crimson seal is enough to lose.
				bLoseTheGame				= m_iSealsToAvoidPainted > 0;
			}

			if (!bLoseTheGame)
			{
				if (m_dSealsToAvoidAll != null && m_dSealsToAvoidAll.Count > 0)
				{
					// Orange seals lose only when every one is painted: with two orange seals and
					// one painted, play continues.
					bLoseTheGame			= m_iSealsToAvoidAllPainted >= m_dSealsToAvoidAll.Count;
				}
			}

			if (bLoseTheGame)
				sLoseReason = "LOSE_BY_SEAL";

			return bLoseTheGame;
		}

		public override float GetProgress()
		{
			// Starts from the total and subtracts each unmarked seal. With 4 blue seals and 1
			// painted, progress is 1/4 = 0.25.
			int iSealsWithoutColor							= m_dSealsToMark.Count;
			foreach (bool pMarked in m_dSealsToMark.Values)
			{
				if (!pMarked)
					iSealsWithoutColor--;
			}

			return (float)iSealsWithoutColor / (float)m_dSealsToMark.Count;
		}

		public override int GetGoal()
		{
			if (m_dSealsToMark != null)
				return m_dSealsToMark.Count;

			return 0;
		}
	}
}
