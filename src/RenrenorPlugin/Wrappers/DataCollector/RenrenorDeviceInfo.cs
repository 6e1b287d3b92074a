namespace RenrenorPlugin.Wrappers.DataCollector
{
    /// <summary>
    /// Device facts gathered by RenrenorDataCollector.
    /// </summary>
    public class RenrenorDeviceInfo
    {
        public string DeviceId;
    }
}
