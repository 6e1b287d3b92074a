namespace Solmevio.Networking
{
    /// <summary>
    /// Result of a match search; Error is 0.
    /// </summary>
    public enum FIND_MATCH_STATE
    {
        Error,
        Joined,
        Created
    }
}
