/*
 * Idle state of a potion tile in a message-driven state machine: entering it runs the tile's
 * turn-end, idle-entry and turn-start hooks in that order, each fixed update plays idle feedback,
 * and a move message starts the move while combine and undo-spawn messages swap in a new state.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// State used when the tile is idle, not on the move or spawning.
	/// </summary>
	public class PotionTileIdleState : State
	{
		PotionTile tile;
		private bool m_bUndoTurn;

		private PotionTileIdleState() { }

		/// <summary>
		/// bUndoTurn is passed unchanged to each of the three hooks on Enter.
		/// </summary>
		public PotionTileIdleState(bool bUndoTurn = false)
		{
			m_bUndoTurn = bUndoTurn;
		}

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;

			tile.OnTurnEnded(m_bUndoTurn);
			tile.OnEnterIdle(m_bUndoTurn);
			tile.OnTurnStarted(m_bUndoTurn);
		}

		public override void Execute(BaseGameEntity entity)
		{
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
			tile.ExecuteIdleFeedback();
		}

		public override void Exit(BaseGameEntity entity)
		{
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			switch (message.Message)
			{
				case LanteNo.MessageType.TILE_MOVE:
					// A move message carries its direction in ExtraInfo and is handed to the tile;
					// this state makes no change of state itself here.
					tile.StartMove((MovementDirection) message.ExtraInfo);
				return true;

				case LanteNo.MessageType.TILE_COMBINE:
				tile.ChangeState(new PotionTileCombiningState());
				return true;
				
				case LanteNo.MessageType.UNDO_SPAWN:
				tile.ChangeState(new PotionTileUndoingSpawnState());
				return true;

				default:
				break;
			}

			return false;
		}
		#endregion
	}
}
