namespace Solmevio.Store
{
    /// <summary>
    /// Store product kinds.
    /// </summary>
    public enum RenrenorProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
