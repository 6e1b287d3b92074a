namespace Solmevio.Store
{
    /// <summary>
    /// Store product kinds. NothingSpecial is a product whose config names no kind; INAPPIAB an
    /// in-app billing item that the purchase check restores.
    /// </summary>
    public enum RenrenorProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
        NothingSpecial,
        INAPPIAB
    }
}
