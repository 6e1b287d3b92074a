namespace Solmevio.Utils
{
    /// <summary>
    /// A component that exposes a cooldown for a view to show.
    /// </summary>
    public interface ICooldownComponent
    {
        RenrenorCooldownBase GetCooldownData();
    }
}
