using LanteNo;
using UnityEngine;

namespace Pooks
{
	/// <summary>
	/// State used when the tile is in the idle state, not on the move or spawning, but it can undo the last command, like undoing spawn or combinations.
	/// </summary>
	public class PotionTileIdleUndoingState : State
	{
		private PotionTile potionTile;

		public PotionTileIdleUndoingState()
		{
		}

		#region State implementation
		
		/// <summary>
		/// Entered after an undo step finishes; this state only waits for the next undo message or
		/// TILE_IDLE.
		/// </summary>
		public override void Enter(BaseGameEntity entity)
		{
			potionTile = (PotionTile)entity;
			potionTile.DisableInitCombineFeedback();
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
				case MessageType.UNDO_SPAWN:
					
					potionTile.ChangeState(new PotionTileUndoingSpawnState());
				return true;

				case MessageType.UNDO_COMBINATIONS:
				potionTile.ChangeState(new PotionTileUndoingCombinationState());
				return true;

				// Leaving the undo chain goes to idle with the undo flag set, so the turn
				// callbacks know it came from an undo.
				case MessageType.TILE_IDLE:
				potionTile.ChangeState(new PotionTileIdleState(true));
				return true;
			}

			return false;
		}

		#endregion
	}
}
