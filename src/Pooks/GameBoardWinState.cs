/*
 * Ends the level as won: on entry it turns off the pending-win feedback, reports the win result to
 * the board and plays the level sound, then ignores updates and messages.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	public class GameBoardWinState : State
	{
		private GameBoard gameBoard;

		public override void Enter(BaseGameEntity entity)
		{
			this.gameBoard = (GameBoard)entity;
			this.gameBoard.DisableWonTheGameFeedback();
			this.gameBoard.WonTheGame(GameConstants.WIN_RESULT);
			SoundManager.PlayLevelAchieved();
		}

		public override void Execute(BaseGameEntity entity)
		{
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
		}

		public override void Exit(BaseGameEntity entity)
		{
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			return false;
		}
	}
}
