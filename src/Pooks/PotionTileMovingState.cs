/*
 * Moving state of a potion tile: Enter, each Execute and Exit call the tile's start, update and
 * stop moving hooks, and an idle or combine message swaps in a new state.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// This state stand for when a tile is moving.
	/// </summary>
	public class PotionTileMovingState : State
	{
		PotionTile tile;

		public PotionTileMovingState() { }

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;
			tile.OnStartMoving();
		}

		public override void Execute(BaseGameEntity entity)
		{
			tile.OnUpdateMoving();
		}

		public override void ExecuteInFixedUpdate(BaseGameEntity entity)
		{
			
		}

		public override void Exit(BaseGameEntity entity)
		{
			// Stop hook for the tile, run when the machine leaves this state for idle or
			// combining.
			tile.OnStopMoving();
		}

		public override bool OnMessage(BaseGameEntity entity, Telegram message)
		{
			switch (message.Message)
			{
			case MessageType.TILE_IDLE:
				tile.ChangeState(new PotionTileIdleState());
				return true;

			case MessageType.TILE_COMBINE:
				tile.ChangeState(new PotionTileCombiningState());
				return true;
			}

			return false;
		}
		#endregion
	}
}
