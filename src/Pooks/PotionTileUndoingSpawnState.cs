/*
 * State for a tile reversing its spawn: Enter starts the tile's undo of the spawn, and only an
 * undo-combinations message is taken, moving the tile on to undo its combination next, so the undo
 * order runs spawn first, then combination.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// State used when a tile is undoing the spawn.
	/// </summary>
	public class PotionTileUndoingSpawnState : State
	{
		PotionTile tile;

		public PotionTileUndoingSpawnState() { }

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;
			tile.StartUndoSpawn();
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
				case MessageType.UNDO_COMBINATIONS:
				tile.ChangeState(new PotionTileUndoingCombinationState());
				return true;
			}

			return false;
		}
		#endregion
	}
}
