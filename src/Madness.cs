/*
 * Score-target mode that replaces the board's spawning state with a MadnessModeState. That state
 * carries two spawn counts, one for turns with combinations and one, 3 by default, for turns
 * without.
 */
using Pooks;

public class Madness : GameMode
{
	int m_iScoreTarget;
	int m_iNumSpawns									= 1;
	int m_iNumSpawnsNoComb								= 3;

	public Madness(int iScoreTarget, int iNumSpawns = 1, int iNumSpawnsNoComb = 3)
		: base (GameModeId.MADNESS)
	{

		m_iScoreTarget						= iScoreTarget;
		m_iNumSpawns						= iNumSpawns;
		m_iNumSpawnsNoComb					= iNumSpawnsNoComb;
	}

	public override bool PlayerWinTheGame()
	{
		return true;
	}

	public override LanteNo.State OverridesState(LanteNo.State pState)
	{
		if (pState is GameBoardSpawningTileState) // GameBoard has just made combinations
			pState						= new MadnessModeState(m_iNumSpawns, m_iNumSpawnsNoComb);

		return pState;
	}

	public override int GetGoal()
	{
		return m_iScoreTarget;
	}
}
