namespace Pooks
{
	/// <summary>
	/// Gameplay backgrounds by id: 0 to 2 belong to the first world, 3 to 5 to the second.
	/// </summary>
	public enum BackgroundType
	{
		WORLD1_1BOOK1_FLOWERS,
		WORLD1_2BOOK1_FIRE,
		WORLD1_3BOOK1_LEAVES,
		WORLD2_1BOOK2_MAGIC,
		WORLD2_2BOOK2_WATER,
		WORLD2_3BOOK2_SLIME
	}
}
