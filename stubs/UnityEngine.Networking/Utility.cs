// Stand-in for UNET's Utility (engine networking, not available here): keeps the access token of each match network.
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    public static class Utility
    {
        private static readonly Dictionary<NetworkID, NetworkAccessToken> s_Tokens = new Dictionary<NetworkID, NetworkAccessToken>();

        public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken) { s_Tokens[netId] = accessToken; }
    }
}
