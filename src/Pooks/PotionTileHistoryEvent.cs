namespace Pooks
{
	/// <summary>
	/// What happened to a tile in one turn, kept in its history for undo.
	/// </summary>
	public enum PotionTileHistoryEvent
	{
		IDLE,
		SPAWNED_RANDOMLY,
		SPAWNED_DUE_TO_COMBINATION,
		MOVED_LEFT,
		MOVED_RIGHT,
		MOVED_UP,
		MOVED_DOWN,
		DESTROYED
	}
}
