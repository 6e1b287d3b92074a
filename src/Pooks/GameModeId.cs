namespace Pooks
{
	/// <summary>
	/// Level goals, in the order of the game mode medals.
	/// </summary>
	public enum GameModeId
	{
		SCORE,
		COMBINATIONS,
		POTIONS_ON_BOARD,
		DELIVER_POTION,
		PAINT_BOARD,
		MADNESS,
		GIVE_AND_TAKE,
		DOUBLE_COMBINATIONS,
		DECOMPOSITION,
		ELIMINATE_POTIONS,
		ENDLESS,
		UNFREEZE
	}
}
