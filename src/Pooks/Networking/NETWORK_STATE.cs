namespace Pooks.Networking
{
	/// <summary>
	/// States of the battle mode connection. Each state is its own bit, so a set of states (such
	/// as InMatch) can be tested with Has.
	/// </summary>
	[System.Flags]
	public enum NETWORK_STATE
	{
		None				= 0,
		Disabled			= 1 << 0,
		NotConnected		= 1 << 1,
		Free				= 1 << 2,
		FetchingGameList	= 1 << 3,
		CreatingGame		= 1 << 4,
		JoiningGame			= 1 << 5,
		WaitingOpponent		= 1 << 6,
		Connected			= 1 << 7,
		Reconnecting		= 1 << 8,
		Results				= 1 << 9,
		LeavingGame			= 1 << 10,

		InMatch				= Connected | Reconnecting | Results
	}
}
