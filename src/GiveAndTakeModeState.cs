/*
 * Board state that either removes tiles or spawns new ones on entry, keeps the board clock ticking
 * while active, and hands the board to GameBoardWaitingInputState when TILE_SPAWNED arrives.
 */
using LanteNo;
using Pooks;

public class GiveAndTakeModeState :State
{
	GameBoard m_pGameBoard;
	int m_iNumSpawns								= 1;
	int m_iNumRemoves								= 1;

	public GiveAndTakeModeState(int iNumSpawns, int iNumRemoves)
	{
		m_iNumSpawns								= iNumSpawns;
		m_iNumRemoves								= iNumRemoves;
	}

	public override void Enter (BaseGameEntity entity)
	{
		m_pGameBoard				= entity as GameBoard;

		// Removal takes priority: when any removals are due, this entry requests no spawn.
		if (m_iNumRemoves > 0)
			m_pGameBoard.RemoveTiles(m_iNumRemoves, 0.25f);
		else
			m_pGameBoard.SpawnTile(m_iNumSpawns);
	}

	public override void Execute (BaseGameEntity entity)
	{
		m_pGameBoard.UpdateTime();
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
			// Returning true marks the message as handled by this state.
			m_pGameBoard.ChangeState(new GameBoardWaitingInputState());
			return true;
		}

		return false;
	}
}
