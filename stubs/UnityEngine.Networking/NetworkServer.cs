// Stand-in for UNET's server and client scene (UnityEngine.Networking; outside engine service, not available here): the server of a host running in this process, its connections and spawned objects, and what its own client sees.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        public int hostId;
        public int connectionId;

        internal NetworkConnection(int iHostId, int iConnectionId)
        {
            hostId = iHostId;
            connectionId = iConnectionId;
        }
    }

    public class NetworkClient
    {
        public NetworkConnection connection { get; internal set; }

        public bool isConnected
        {
            get { return connection != null; }
        }
    }

    public static class ClientScene
    {
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> m_dObjects = new Dictionary<NetworkInstanceId, NetworkIdentity>();

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return m_dObjects; }
        }
    }

    public static class NetworkServer
    {
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> m_dObjects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static readonly List<NetworkConnection> m_lConnections = new List<NetworkConnection>();
        private static uint m_uLastNetId;

        public static bool active { get; private set; }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return m_dObjects; }
        }

        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return m_lConnections.AsReadOnly(); }
        }

        internal static void Listen()
        {
            active = true;
        }

        /// <summary>
        /// The host's own client: UNET marks it with host id -1 and gives it connection 0.
        /// </summary>
        internal static NetworkConnection AddLocalConnection()
        {
            NetworkConnection pConnection = new NetworkConnection(-1, 0);
            m_lConnections.Add(pConnection);
            return pConnection;
        }

        internal static bool HasLocalConnection()
        {
            return m_lConnections.Exists(pConnection => pConnection.hostId == -1);
        }

        /// <summary>
        /// Spawns the player object of a connection. On the host's own connection the object is
        /// also this client's local player, so its client callbacks run at once.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity pIdentity = player.GetComponent<NetworkIdentity>();
            if (pIdentity == null)
            {
                Debug.LogError("AddPlayerForConnection: the player object has no NetworkIdentity.");
                return false;
            }
            pIdentity.netId = new NetworkInstanceId(++m_uLastNetId);
            pIdentity.isLocalPlayer = conn.hostId == -1;
            m_dObjects[pIdentity.netId] = pIdentity;
            if (conn.hostId == -1)
            {
                ClientScene.objects[pIdentity.netId] = pIdentity;
                foreach (NetworkBehaviour pBehaviour in player.GetComponents<NetworkBehaviour>())
                    pBehaviour.OnStartClient();
                foreach (NetworkBehaviour pBehaviour in player.GetComponents<NetworkBehaviour>())
                    pBehaviour.OnStartLocalPlayer();
            }
            return true;
        }

        /// <summary>
        /// Stops the server: its spawned objects are destroyed and its connections dropped.
        /// </summary>
        internal static void Shutdown()
        {
            foreach (NetworkIdentity pIdentity in m_dObjects.Values)
            {
                ClientScene.objects.Remove(pIdentity.netId);
                if (pIdentity != null)
                    Object.Destroy(pIdentity.gameObject);
            }
            m_dObjects.Clear();
            m_lConnections.Clear();
            active = false;
        }
    }
}
