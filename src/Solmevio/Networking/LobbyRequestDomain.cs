namespace Solmevio.Networking
{
    /// <summary>
    /// Matchmaking request domains: each game sharing the matchmaking service lists and joins only
    /// the matches of its own domain.
    /// </summary>
    public static class LobbyRequestDomain
    {
        public const int KOK = 1;
    }
}
