/*
 * State for a tile reversing a combination: Enter starts the tile's undo of combinations, and an
 * idle message leads to the undo-aware idle state rather than the plain one, where undo-spawn and
 * undo-combination messages are still taken.
 */
using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// State used when a tile is undoing the combination that happenned.
	/// </summary>
	public class PotionTileUndoingCombinationState : State
	{
		PotionTile tile;

		public PotionTileUndoingCombinationState() { }

		#region State implementation
		public override void Enter(BaseGameEntity entity)
		{
			tile = (PotionTile)entity;
			tile.StartUndoCombinations();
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
					tile.ChangeState(new PotionTileIdleUndoingState());
				return true;
			}

			return false;
		}
		#endregion
	}
}
