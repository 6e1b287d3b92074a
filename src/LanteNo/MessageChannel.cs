namespace LanteNo
{
    /// <summary>
    /// Groups of entities that can be sent one message together. Every entity is on the
    /// broadcast channel.
    /// </summary>
    public enum MessageChannel
    {
        BROADCAST_CHANNEL,
        POTION_TILES_CHANNEL,
        GAMEPLAY_FEEDBACK_ELEMENT
    }
}
