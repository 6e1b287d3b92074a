/// <summary>
/// Sender ids that are not players: 0 is the game itself.
/// </summary>
public enum SENDER_TYPE
{
	System = 0
}
