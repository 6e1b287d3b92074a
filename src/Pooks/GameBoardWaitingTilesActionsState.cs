/*
 * Holds the board while tile actions play out. Enter starts them, and Execute polls each frame
 * until every tile is idle, then dumps the tile state and moves to validation. Exit fires the
 * end-of-movement event with this state as its argument.
 */
using LanteNo;
using Solmevio.Trigger;

namespace Pooks
{
	public class GameBoardWaitingTilesActionsState : State
	{
		private GameBoard gameBoard;

		public override void Enter(BaseGameEntity entity)
		{
			this.gameBoard = (GameBoard)entity;
			this.gameBoard.ExecuteTilesActions();
		}

		public override void Execute(BaseGameEntity entity)
		{
			this.gameBoard.UpdateTime();
			if (this.gameBoard.TilesAreIdle())
			{
				this.gameBoard.DumpTilesState();
				this.gameBoard.GoToValidationState();
			}
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
		}

		public override void Exit(BaseGameEntity entity)
		{
			PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.EndTileMovement, new object[]
			{
				this
			});
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			// Only the validate message switches to validation, and the method reports false
			// whether or not it did.
			if (message.Message != MessageType.GAME_BOARD_VALIDATE_WIN_LOSE_CONDITIONS)
			{
				return false;
			}
			this.gameBoard.ChangeState(new GameBoardValidatingWinLoseConditionsState(false), false);
			return false;
		}
	}
}
