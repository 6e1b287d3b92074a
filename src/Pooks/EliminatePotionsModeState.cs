/*
 * State that stores the board on entry and advances its timer each update. It returns the board to
 * waiting for input once a TILE_SPAWNED or TILE_DESTROYED message arrives.
 */
using LanteNo;

namespace Pooks
{
	public class EliminatePotionsModeState : State
	{
		private GameBoard gameBoard;

		public override void Enter(BaseGameEntity entity)
		{
			// The entity must be a GameBoard, because the other callbacks use this field.
			gameBoard = (GameBoard)entity;
		}

		public override void Execute(BaseGameEntity entity)
		{
			gameBoard.UpdateTime();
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
				case MessageType.TILE_SPAWNED:
				case MessageType.TILE_DESTROYED:
					{
						gameBoard.ChangeState(new GameBoardWaitingInputState());
						return true;
					}

			}

			return false;
		}
	}
}
