/*
 * A potion tile that refuses moves and tags its descriptor as locked.
 */
namespace Pooks
{
	public class LockedPotionTile : PotionTile
	{
		public override bool IsMovable()
		{
			return false;
		}

		public override string GetTileDescriptor()
		{
			return base.GetTileDescriptor() + GameBoard.LOCKED_TILE_CODE;
		}
	}
}
