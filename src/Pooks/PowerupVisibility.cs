namespace Pooks
{
	/// <summary>
	/// Whether the opponent sees a PvP powerup coming. Read by name from the PvP powerup data
	/// ("Visibility").
	/// </summary>
	public enum PowerupVisibility
	{
		Visible,
		Hidden
	}
}
