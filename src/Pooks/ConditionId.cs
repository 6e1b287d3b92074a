namespace Pooks
{
	/// <summary>
	/// Lose conditions of a level: the main one (time, moves or none) and the additional ones.
	/// </summary>
	public enum ConditionId
	{
		NO_CONDITION,
		TIME_CONDITION,
		MOVES_CONDITION,
		BOMB_POTION_CONDITION,
		DARK_POTION_CONDITION
	}
}
