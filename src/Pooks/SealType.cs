namespace Pooks
{
	/// <summary>
	/// Seal marked on a board cell in paint board levels.
	/// </summary>
	public enum SealType
	{
		NONE,
		BLUE,
		ORANGE,
		CRIMSON
	}
}
