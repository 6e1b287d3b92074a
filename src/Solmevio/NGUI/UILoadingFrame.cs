namespace Solmevio.NGUI
{
    /// <summary>
    /// The frame shown while something loads; its content comes from its prefab.
    /// </summary>
    public class UILoadingFrame : UIWindow
    {
    }
}
