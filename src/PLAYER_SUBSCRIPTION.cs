/// <summary>
/// The player's subscription: none, a running trial, or VIP.
/// </summary>
public enum PLAYER_SUBSCRIPTION
{
	Normal,
	Trial,
	Vip
}
