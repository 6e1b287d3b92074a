// Stand-in for the engine's SystemInfo (engine not available here): describes the machine this runs on; there is no graphics device.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // Stable for this machine and user, as the engine's is for a device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 pSha = SHA1.Create())
                {
                    byte[] vHash = pSha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                    return BitConverter.ToString(vHash).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }

        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture + " (" + Environment.ProcessorCount + " cores)"; } }

        // What the engine reports when it runs without a graphics device.
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
    }
}
