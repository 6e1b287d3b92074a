/*
 * State that renovates the board on entry and moves on at once. It goes to waiting for input when
 * renovation returns true or no tile can move, and otherwise to a moving-tiles state created with
 * true.
 */
using LanteNo;

namespace Pooks
{
	public class GameBoardRenovateState : State
	{
		private GameBoard gameBoard;

		public override void Enter(BaseGameEntity entity)
		{
			gameBoard = (GameBoard)entity;

			// RenovateBoard runs first, and a true result skips the movability check.
			if (gameBoard.RenovateBoard() || !gameBoard.CanMoveTilesOnLogicalBoard())
			{
				gameBoard.ChangeState(new GameBoardWaitingInputState());
			}
			else
			{
				gameBoard.ChangeState(new GameBoardMovingTilesState(true));
			}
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

		/// <summary>
		/// A spawned or destroyed tile returns the board to waiting for input.
		/// </summary>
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
