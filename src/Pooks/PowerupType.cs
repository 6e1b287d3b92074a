namespace Pooks
{
	/// <summary>
	/// Powerup kinds. The names are the inventory keys; the single player powerups are written all
	/// in capitals, the PvP ones in mixed case.
	/// </summary>
	public enum PowerupType
	{
		None = 0,

		MOVES,
		SHUFFLE,
		SWITCH,
		TIME,
		UNDO,
		VANISH,

		Block,
		BlockingPower,
		HiddenBlockingPower,
		Unblock,
		SuperUnblock,
		ShufflePvp,
		SpawnPotion,
		LevelUp,
		TimeBonus,
		FreezePotion,
		BombPotion,
		FixedPotion,
		DarkPotion,
		RainingPotion,
		SilencePower
	}
}
