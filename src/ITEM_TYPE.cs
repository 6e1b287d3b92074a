/// <summary>
/// Kinds of items a player owns or receives; the server sends them by name.
/// </summary>
public enum ITEM_TYPE
{
	PowerUp,
	Coin,
	Energy,
	EnergyRefill,
	Collection,
	CollectionItem,
	pooks_crystal,
	pooks_energy
}
