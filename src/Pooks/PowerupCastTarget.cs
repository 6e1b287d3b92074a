namespace Pooks
{
	/// <summary>
	/// Whom a PvP powerup acts on. Read by name from the PvP powerup data ("CastTarget").
	/// </summary>
	public enum PowerupCastTarget
	{
		Self,
		Enemy,
		OwnedPlayer
	}
}
