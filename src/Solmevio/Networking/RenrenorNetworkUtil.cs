using UnityEngine.Networking;
using UnityEngine.Networking.Types;

namespace Solmevio.Networking
{
    /// <summary>
    /// Networking helpers of the framework.
    /// </summary>
    public static class RenrenorNetworkUtil
    {
        /// <summary>
        /// Hands the engine the access token of a match, which connecting to it needs.
        /// </summary>
        public static void SetAccessTokenForNetwork(NetworkID eNetworkId, NetworkAccessToken pAccessToken)
        {
            Utility.SetAccessTokenForNetwork(eNetworkId, pAccessToken);
        }
    }
}
