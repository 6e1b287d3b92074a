namespace Solmevio.Types
{
    /// <summary>
    /// Request kinds; Any presumably matches every kind. SEND_OBJECT and ASK_FOR_OBJECT are the
    /// object requests Sent and AskFor under the names the game uses.
    /// </summary>
    public enum RenrenorFBRequestType
    {
        Any,
        Default,
        Sent,
        AskFor,
        Invite,
        SEND_OBJECT = Sent,
        ASK_FOR_OBJECT = AskFor
    }
}
