/*
 * State for a tile reversing its last move: Enter starts the tile's undo of movement, and
 * OnMessage consumes no message, so every message is refused while the tile stays here.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// This state stand for when a tile is undoing the last move.
	/// </summary>
	public class PotionTileUndoingMovementState : State
	{
		PotionTile tile;

		public PotionTileUndoingMovementState() { }

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;
			tile.StartUndoMovement();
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
			// The switch has no cases; any message falls through to false.
			switch (message.Message)
			{

			}

			return false;
		}
		#endregion
	}
}
