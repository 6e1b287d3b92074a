/*
 * State in which the board decomposes its tiles once on entry and then only advances its timer
 * each update. A GAME_BOARD_MOVE message switches it to a moving-tiles state created with false.
 */
using LanteNo;

public class DecompositionMovingState : State
{
	private Pooks.GameBoard m_pGameBoard;

	public override void Enter(BaseGameEntity entity)
	{
		// The entity must be a Pooks.GameBoard, because Execute and OnMessage use the field stored
		// here.
		m_pGameBoard = (Pooks.GameBoard) entity;
		m_pGameBoard.DecomposeTiles();
	}

	public override void Execute(BaseGameEntity entity)
	{
		m_pGameBoard.UpdateTime();
	}

	public override void ExecuteInFixedUpdate(BaseGameEntity entity)
	{

	}

	public override void Exit(BaseGameEntity entity)
	{

	}

	public override bool OnMessage(BaseGameEntity entity, Telegram message)
	{
		var messageType = message.Message;
		switch (messageType)
		{
			case MessageType.GAME_BOARD_MOVE:
				{
					m_pGameBoard.ChangeState(new Pooks.GameBoardMovingTilesState(false));
					return true;
				}
		}
		return false;
	}

}
