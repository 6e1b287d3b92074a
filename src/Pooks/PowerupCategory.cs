namespace Pooks
{
	/// <summary>
	/// Kind of a PvP powerup. Read by name from the PvP powerup data ("Category").
	/// </summary>
	public enum PowerupCategory
	{
		OFFENSE,
		DEFENCE_SHIELD
	}
}
