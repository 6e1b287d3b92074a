namespace Pooks
{
	/// <summary>
	/// Actions queued on a tile for the current move, run one after the other.
	/// </summary>
	public enum PotionTileActions
	{
		NO_ACTION,
		MOVE_LEFT_ACTION,
		MOVE_RIGHT_ACTION,
		MOVE_UP_ACTION,
		MOVE_DOWN_ACTION,
		COMBINE_LEFT_ACTION,
		COMBINE_RIGHT_ACTION,
		COMBINE_UP_ACTION,
		COMBINE_DOWN_ACTION
	}
}
