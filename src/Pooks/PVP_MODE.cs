namespace Pooks
{
	/// <summary>
	/// Match kinds of the battle mode; the name is part of the lobby name.
	/// </summary>
	public enum PVP_MODE
	{
		Free,
		Objective
	}
}
