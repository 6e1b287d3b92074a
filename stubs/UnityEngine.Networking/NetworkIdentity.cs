// Stand-in for UNET's object identity types (UnityEngine.Networking; outside engine service, not available here): the id a spawned object gets, the component that carries it, and the behaviours that read it.
namespace UnityEngine.Networking
{
    public struct NetworkInstanceId
    {
        private readonly uint m_uValue;

        internal NetworkInstanceId(uint value)
        {
            m_uValue = value;
        }

        public uint Value
        {
            get { return m_uValue; }
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId && ((NetworkInstanceId)obj).m_uValue == m_uValue;
        }

        public override int GetHashCode()
        {
            return (int)m_uValue;
        }

        public static bool operator ==(NetworkInstanceId c1, NetworkInstanceId c2)
        {
            return c1.m_uValue == c2.m_uValue;
        }

        public static bool operator !=(NetworkInstanceId c1, NetworkInstanceId c2)
        {
            return c1.m_uValue != c2.m_uValue;
        }

        public override string ToString()
        {
            return m_uValue.ToString();
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }

        internal bool isLocalPlayer;
        // On the server: the connection whose player this is, and the SyncVar values its clients last got.
        internal NetworkConnection m_pOwner;
        internal readonly System.Collections.Generic.Dictionary<string, byte[]> m_dSynced = new System.Collections.Generic.Dictionary<string, byte[]>();
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer
        {
            get
            {
                NetworkIdentity pIdentity = GetComponent<NetworkIdentity>();
                return pIdentity != null && pIdentity.isLocalPlayer;
            }
        }

        public NetworkInstanceId netId
        {
            get
            {
                NetworkIdentity pIdentity = GetComponent<NetworkIdentity>();
                return pIdentity != null ? pIdentity.netId : new NetworkInstanceId(0);
            }
        }

        /// <summary>
        /// Called when the object exists on this client (on a host, right after it is spawned).
        /// </summary>
        public virtual void OnStartClient()
        {
        }

        /// <summary>
        /// Called after OnStartClient on the object that is this client's own player.
        /// </summary>
        public virtual void OnStartLocalPlayer()
        {
        }
    }
}
