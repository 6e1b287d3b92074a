using UnityEngine;

namespace RenrenorPlugin.Wrappers.DataCollector
{
    /// <summary>
    /// Facts about the device the game runs on.
    /// </summary>
    public static class RenrenorDataCollector
    {
        public static RenrenorDeviceInfo GetDeviceInfo()
        {
            RenrenorDeviceInfo pInfo = new RenrenorDeviceInfo();
            pInfo.DeviceId = SystemInfo.deviceUniqueIdentifier;
            return pInfo;
        }
    }
}
