// Stand-in for UNET's matchmaking ids (UnityEngine.Networking.Types; outside engine service, not available here): a match's network id and the access token that lets a client into it.
using System;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
    }

    public class NetworkAccessToken
    {
        public byte[] array;

        public NetworkAccessToken(byte[] array)
        {
            this.array = array;
        }

        public NetworkAccessToken(string strArray)
        {
            array = Convert.FromBase64String(strArray);
        }

        public string GetByteString()
        {
            return Convert.ToBase64String(array);
        }
    }
}
