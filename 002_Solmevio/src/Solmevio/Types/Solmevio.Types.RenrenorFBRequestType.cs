namespace Solmevio.Types
{
    /// <summary>
    /// Request kinds; Any presumably matches every kind.
    /// </summary>
    public enum RenrenorFBRequestType
    {
        Any,
        Default,
        Sent,
        AskFor,
        Invite
    }
}
