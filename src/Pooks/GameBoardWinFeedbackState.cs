/*
 * Holds the board in a win-feedback pause for one second, then sends the board an end-feedback
 * message through the dispatcher. OnMessage answers that message by comparing the board's score
 * with the level's target to pick the next state. Enter must run before Execute, since it sets the
 * board and resets the timer.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	public class GameBoardWinFeedbackState : State
	{
		private GameBoard gameBoard;

		private float currentTime;

		/// <summary>
		/// The feedback lasts this many seconds. Execute stops counting once currentTime reaches
		/// it, so the message is not sent again.
		/// </summary>
		private float targetTime = 1f;

		public override void Enter(BaseGameEntity entity)
		{
			this.gameBoard = (GameBoard)entity;
			this.currentTime = 0f;
		}

		public override void Execute(BaseGameEntity entity)
		{
			if (this.currentTime < this.targetTime)
			{
				this.currentTime += Time.deltaTime;
				if (this.currentTime >= this.targetTime)
				{
					// Fires once, when the one-second timer first crosses its target.
					MessageDispatcher.Instance().DispatchMessage(0.0, -1, this.gameBoard.ID, MessageType.GAME_BOARD_END_FEEDBACK_ENDED, null);
				}
			}
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
		}

		public override void Exit(BaseGameEntity entity)
		{
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			if (message.Message == MessageType.GAME_BOARD_END_FEEDBACK_ENDED)
			{
				int currentScore = this.gameBoard.CurrentScore;
				int scorePerLevel = PlayerStatus.Instance.GetScorePerLevel(this.gameBoard.LevelID);
				// Falling short of the level's score target offers another chance; meeting or
				// passing it ends the game.
				int scoreMissing = scorePerLevel - currentScore;
				if (scoreMissing > 0)
				{
					this.gameBoard.ChangeState(new GameBoardAnotherChanceState(), false);
				}
				else
				{
					this.gameBoard.ChangeState(new GameBoardEndGameState(), false);
				}
				return true;
			}
			// Any other message is reported as unhandled.
			return false;
		}
	}
}
