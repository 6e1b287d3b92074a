namespace Solmevio.Store
{
    /// <summary>
    /// Store backends; PCTest is 0.
    /// </summary>
    public enum AvailableStore
    {
        PCTest,
        GoogleIAB,
        AppleStore,
        MovileAndroid,
        MovileIOS,
        MovileCarrier,
        BoaCompra
    }
}
