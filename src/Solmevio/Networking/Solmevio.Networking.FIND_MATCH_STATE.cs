namespace Solmevio.Networking
{
    /// <summary>
    /// Result of a match search; Error is 0 and Failed is its other name.
    /// </summary>
    public enum FIND_MATCH_STATE
    {
        Error,
        Joined,
        Created,
        Failed = Error
    }
}
