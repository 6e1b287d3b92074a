/*
 * Score-target mode: UpdateGameMode replaces the current score with the latest total and mirrors
 * it into the progress bar. The player wins once that score reaches the target.
 */
using UnityEngine;

namespace Pooks
{
	public class Score : GameMode
	{
		int m_iCurrentScore;
		int m_iScoreTarget;

		public Score(int iScoreTarget)
			: base (GameModeId.SCORE)
		{

			m_iCurrentScore						= 0;
			m_iScoreTarget						= iScoreTarget;

			// A missing progress bar is tolerated here but not in UpdateGameMode.
			if (Singleton<ProgressBar>.Instance != null)
				Singleton<ProgressBar>.Instance.ObjectiveGoal	= iScoreTarget;
		}

		public void UpdateGameMode(int score)
		{
			m_iCurrentScore						= score;
			Singleton<ProgressBar>.Instance.UpdateActualProgress(m_iCurrentScore);
		}

		public override bool PlayerWinTheGame()
		{
			return m_iCurrentScore >= m_iScoreTarget;
		}

		public override float GetProgress()
		{
			// A score of 150 against a target of 300 gives 0.5.
			return (float)m_iCurrentScore / (float)m_iScoreTarget;
		}

		public override int GetGoal()
		{
			return m_iScoreTarget;
		}
	}
}
