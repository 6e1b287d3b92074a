/// <summary>
/// The game's GameAnalytics backend, with the item types it reports resource events under.
/// </summary>
public class PooksGameAnalyticsImplementation : RenrenorGameAnalyticsImplementation
{
	public enum ResourceType
	{
		Purchase,
		DirectPurchase,
		AutoRenew,
		PvP
	}
}
