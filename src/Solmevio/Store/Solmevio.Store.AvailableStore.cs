namespace Solmevio.Store
{
    /// <summary>
    /// Store backends; PCTest is 0. IOS is the Apple store under its other name; BACALHAU is the
    /// web checkout store, sent to the server by that name.
    /// </summary>
    public enum AvailableStore
    {
        PCTest,
        GoogleIAB,
        AppleStore,
        MovileAndroid,
        MovileIOS,
        MovileCarrier,
        BoaCompra,
        BACALHAU,
        IOS = AppleStore
    }
}
