/*
 * Board state that spawns tiles on entry, with the count chosen by whether the current turn made
 * combinations. It keeps the board clock ticking and returns the board to waiting for input once
 * TILE_SPAWNED arrives.
 */
using LanteNo;
using Pooks;

public class MadnessModeState : State
{
	GameBoard pGameBoard;
	int m_iNumSpawns										= 1;
	int m_iNumSpawsNoComb									= 1;

	public MadnessModeState(int iNumSpawns, int iNumSpawnsNoComb)
	{
		m_iNumSpawns								= iNumSpawns;
		m_iNumSpawsNoComb							= iNumSpawnsNoComb;
	}

	public override void Enter (BaseGameEntity entity)
	{
		pGameBoard								= entity as GameBoard;

		// A null or empty combination list selects the no-combination count. With Madness defaults
		// that means 3 tiles after a turn without a combination and 1 after a turn with one.
		if (pGameBoard.CurrentTurnCombinations == null || pGameBoard.CurrentTurnCombinations.Count <= 0)
			pGameBoard.SpawnTile(m_iNumSpawsNoComb);
		else
			pGameBoard.SpawnTile(m_iNumSpawns);
	}

	public override void Execute (BaseGameEntity entity)
	{
		pGameBoard.UpdateTime();
	}

	public override void ExecuteInFixedUpdate (BaseGameEntity entity)
	{
	}

	public override void Exit (BaseGameEntity entity)
	{
	}

	public override bool OnMessage (BaseGameEntity entity, Telegram message)
	{
		switch (message.Message)
		{
		case MessageType.TILE_SPAWNED:
			// Returning true marks the message as handled.
			pGameBoard.ChangeState(new GameBoardWaitingInputState());
			return true;
		}

		return false;
	}
}
