namespace Pooks
{
	/// <summary>
	/// Potion levels. Each step doubles the shown value: VALUE_2 is 0, so a level shows
	/// 2^(level + 1), and one level up or down is +1 or -1. NON_VALUE sits just below VALUE_2.
	/// </summary>
	public enum PotionValue
	{
		NON_VALUE = -1,
		VALUE_2 = 0,
		VALUE_4,
		VALUE_8,
		VALUE_16,
		VALUE_32,
		VALUE_64,
		VALUE_128,
		VALUE_256,
		VALUE_512,
		VALUE_1024,
		VALUE_2048,
		VALUE_4096,
		VALUE_8192,
		VALUE_16384
	}
}
