/*
 * Runs the board state that waits for the player's move. On entry it records history and ends the
 * game when no moves remain, or when the potions-on-board mode is already won; otherwise it hooks
 * drag and powerup events. Each frame it advances the timer, enables powerups while the timer runs
 * and checks input. Board messages move it on to the moving, win, lose or spawn-undo state, and
 * Exit unhooks what Enter hooked.
 */
using System;
using System.Collections.Generic;
using LanteNo;
using Solmevio.Trigger;
using UnityEngine;
using Gartetec;

namespace Pooks
{
	public class GameBoardWaitingInputState : State
	{
		private GameBoard gameBoard;

		private List<PotionTile> m_ActivePotilTiles = new List<PotionTile>();

		private Vector3 vDefaultAngle = Vector3.zero;

		public override void Enter(BaseGameEntity entity)
		{
			this.gameBoard = entity as GameBoard;
			// History is skipped right after an undo; Exit clears that flag so the next entry
			// records again.
			if (!this.gameBoard.RecentlyUndoneActions)
			{
				this.gameBoard.UpdateTilesHistory();
			}
			if (!this.gameBoard.AreThereMovementsLeft())
			{
				if (this.gameBoard.GameIsAlreadyWon)
				{
					this.gameBoard.GoToWinningState();
				}
				else
				{
					this.gameBoard.GoToLosingState();
				}
			}
			else
			{
				if (GameModeManager.Instance.CurrentGameMode.Id == GameModeId.POTIONS_ON_BOARD && this.gameBoard.ValidateWinConditions())
				{
					this.gameBoard.GoToWinningState();
					return;
				}
				// Only reached when play continues, so a board that is ending never gets the
				// powerup or drag handlers hooked.
				PooksRenrenorTriggerManager.AddEvent(PooksGameEvents.EndActivatePowerup, new Action<RenrenorTriggerEvent>(this.OnPowerupUse), 0);
				this.InitInput();
			}
		}

		private void OnPowerupUse(RenrenorTriggerEvent obj)
		{
			try
			{
				if (!TutorialManager.IsTutorialOpen)
				{
					// A finished powerup leads to win and lose validation unless a tutorial is
					// open.
					this.gameBoard.ChangeState(new GameBoardValidatingWinLoseConditionsState(true));
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("nooooo.. " + ex.Message);
			}
		}

		public override void Execute(BaseGameEntity entity)
		{
			this.gameBoard.UpdateTime();
			if (!TutorialManager.IsTutorialOpen)
			{
				PowerupsManager.Instance.EnableInputAll(!this.gameBoard.TimerPaused);
			}
			if (!this.gameBoard.TimerPaused)
			{
				// Once the game is won outside frenzy mode, input is no longer checked and the win
				// feedback is shown instead.
				if (!this.gameBoard.FrenzyModeActive && this.gameBoard.GameIsAlreadyWon)
				{
					this.gameBoard.EnableWonTheGameFeedback();
				}
				else
				{
					this.gameBoard.CheckInput();
				}
			}
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
		}

		public override void Exit(BaseGameEntity entity)
		{
			PowerupsManager.Instance.EnableInputAll(false);
			PooksRenrenorTriggerManager.RemoveEvent(PooksGameEvents.EndActivatePowerup, new Action<RenrenorTriggerEvent>(this.OnPowerupUse));
			this.gameBoard.RecentlyUndoneActions = false;
			this.FinishInput();
		}

		private void InitInput()
		{
			this.gameBoard.InputController.OnDragUpdate += new Action<MovementDirection, float>(this.InputController_OnDragUpdate);
			this.gameBoard.InputController.OnDragFinish += new Action<MovementDirection, bool, InputGameplayController.InputMethod>(this.InputController_OnDragFinish);
			// Collects every non-null tile on the grid and resets its move index, so drag-finish
			// can rotate each one back.
			this.m_ActivePotilTiles.Clear();
			for (int i = 0; i < this.gameBoard.NumberOfLines; i++)
			{
				for (int j = 0; j < this.gameBoard.NumColumns; j++)
				{
					PotionTile potionTile = this.gameBoard.LogicalTilesPosition[i, j];
					if (potionTile != null)
					{
						this.m_ActivePotilTiles.Add(potionTile);
						potionTile.ResetMoveIdx();
					}
				}
			}
		}

		private void FinishInput()
		{
			this.m_ActivePotilTiles.Clear();
			// A new delegate for the same method and target compares equal to the one added in
			// InitInput, so these lines remove that handler.
			this.gameBoard.InputController.OnDragUpdate -= new Action<MovementDirection, float>(this.InputController_OnDragUpdate);
			this.gameBoard.InputController.OnDragFinish -= new Action<MovementDirection, bool, InputGameplayController.InputMethod>(this.InputController_OnDragFinish);
		}

		private void InputController_OnDragFinish(MovementDirection eMoveDir, bool bHasMove, InputGameplayController.InputMethod eMethod)
		{
			// When a drag ends, returns each visible tile collected at entry to the zero default
			// rotation.
			foreach (PotionTile potionTile in this.m_ActivePotilTiles)
			{
				if (potionTile != null && potionTile.CachedGameObject.activeSelf)
				{
					potionTile.MoveBackRotation(this.vDefaultAngle);
				}
			}
		}

		private void InputController_OnDragUpdate(MovementDirection eMoveDir, float fValue)
		{
			// While dragging, tilts each visible tile in the board's active list toward the drag
			// direction by the drag amount.
			foreach (PotionTile potionTile in this.gameBoard.ActiveTiles)
			{
				if (potionTile != null && potionTile.CachedGameObject.activeSelf)
				{
					potionTile.UpdatePotionDragRotation(eMoveDir, fValue);
				}
			}
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			switch (message.Message)
			{
			case MessageType.GAME_BOARD_MOVE:
				this.gameBoard.ChangeState(new GameBoardMovingTilesState(true), true);
				return true;
			case MessageType.LOSE_CONDITIONS_MET:
				this.gameBoard.ChangeState(new GameBoardLoseState(), false);
				return true;
			case MessageType.WIN_CONDITIONS_MET:
				this.gameBoard.ChangeState(new GameBoardWinState(), false);
				return true;
			case MessageType.UNDO_SPAWN:
				this.gameBoard.ChangeState(new GameBoardUndoingSpawnState(), false);
				return true;
			default:
				return false;
			}
		}

		private struct PotionMovement
		{
			public PotionTile m_PotionTile;

			public Vector3 m_vLocalAngle;
		}
	}
}
