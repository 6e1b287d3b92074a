/*
 * Spawning state of a potion tile: entering it starts the tile's spawn routine, and the only
 * message it takes is an idle message, which puts the tile into a new default idle state.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// This state handles the scale that is animated when spawning a tile.
	/// </summary>
	public class PotionTileSpawningState : State
	{
		PotionTile tile;

		public PotionTileSpawningState() { }

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;
			tile.StartSpawning();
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
			switch (message.Message)
			{
				case MessageType.TILE_IDLE:
				// Default idle passes false as the undo flag, so the turn hooks run as for a
				// normal turn.
				tile.ChangeState(new PotionTileIdleState());
				return true;
			}

			return false;
		}
		#endregion
	}
}
