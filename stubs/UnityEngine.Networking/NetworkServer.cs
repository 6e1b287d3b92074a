// Stand-in for UNET's server and client scene (UnityEngine.Networking; outside engine service, not available here): the server of a host in this process, its connections (its own client's and those of clients on this machine) and spawned objects, and what a client sees.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;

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
        // The link to a server in another process; none for a host's own client.
        internal Link m_pLink;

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

        /// <summary>
        /// An object the server spawned now exists on this client: its client callbacks run, and those of the local
        /// player if it is this client's own.
        /// </summary>
        internal static void StartObject(NetworkIdentity pIdentity)
        {
            m_dObjects[pIdentity.netId] = pIdentity;
            foreach (NetworkBehaviour pBehaviour in pIdentity.GetComponents<NetworkBehaviour>())
                pBehaviour.OnStartClient();
            if (!pIdentity.isLocalPlayer)
                return;
            foreach (NetworkBehaviour pBehaviour in pIdentity.GetComponents<NetworkBehaviour>())
                pBehaviour.OnStartLocalPlayer();
        }

        /// <summary>
        /// A message from the server: an object spawned (a copy of the player prefab), a client call, a SyncVar's
        /// new value, an object destroyed.
        /// </summary>
        internal static void Receive(NetworkReader pReader)
        {
            MessageType eType = (MessageType)pReader.ReadByte();
            NetworkInstanceId pNetId = new NetworkInstanceId(pReader.ReadPackedUInt32());
            NetworkIdentity pIdentity;
            if (eType == MessageType.Spawn)
            {
                pIdentity = ((GameObject)Object.Instantiate(NetworkManager.singleton.playerPrefab)).GetComponent<NetworkIdentity>();
                pIdentity.netId = pNetId;
                pIdentity.isLocalPlayer = pReader.ReadByte() != 0;
                for (uint i = pReader.ReadPackedUInt32(); i > 0; i--)
                    Weaver.ReadSyncVar(pIdentity, pReader, true);
                StartObject(pIdentity);
                return;
            }
            if (!m_dObjects.TryGetValue(pNetId, out pIdentity) || pIdentity == null)
                return;
            if (eType == MessageType.Rpc)
                Weaver.Receive(pIdentity, pReader);
            else if (eType == MessageType.SyncVar)
                Weaver.ReadSyncVar(pIdentity, pReader, false);
            else if (eType == MessageType.Destroy)
            {
                m_dObjects.Remove(pNetId);
                Object.Destroy(pIdentity.gameObject);
            }
        }
    }

    public static class NetworkServer
    {
        private static readonly Dictionary<NetworkInstanceId, NetworkIdentity> m_dObjects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        private static readonly List<NetworkConnection> m_lConnections = new List<NetworkConnection>();
        private static readonly Dictionary<NetworkConnection, Link> m_dLinks = new Dictionary<NetworkConnection, Link>();
        private static Listener m_pListener;
        private static uint m_uLastNetId;
        private static int m_iLastConnectionId;

        public static bool active { get; private set; }

        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects
        {
            get { return m_dObjects; }
        }

        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return m_lConnections.AsReadOnly(); }
        }

        // The loopback port that clients on this machine connect to.
        internal static int port
        {
            get { return m_pListener.Port; }
        }

        internal static void Listen()
        {
            m_pListener = new Listener();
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
        /// Spawns the player object of a connection on every client. On the host's own client it is the same object,
        /// the local player if the connection is the host's.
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
            pIdentity.m_pOwner = conn;
            m_dObjects[pIdentity.netId] = pIdentity;
            ForEachSyncVar(pIdentity, (i, pBehaviour, pField) => pIdentity.m_dSynced[i + pField.Name] = Weaver.Value(pBehaviour, pField));
            foreach (KeyValuePair<NetworkConnection, Link> pLink in m_dLinks)
                pLink.Value.Send(Spawn(pIdentity, pLink.Key == conn));
            if (HasLocalConnection())
                ClientScene.StartObject(pIdentity);
            return true;
        }

        /// <summary>
        /// A spawn message: the object's id, whether it is the receiver's player, and its SyncVars as they are now.
        /// </summary>
        private static NetworkWriter Spawn(NetworkIdentity pIdentity, bool bLocalPlayer)
        {
            NetworkWriter pWriter = Weaver.Message(MessageType.Spawn, pIdentity.netId);
            pWriter.Write((byte)(bLocalPlayer ? 1 : 0));
            pWriter.WritePackedUInt32((uint)pIdentity.m_dSynced.Count);
            ForEachSyncVar(pIdentity, (i, pBehaviour, pField) => WriteSyncVar(pWriter, i, pField, Weaver.Value(pBehaviour, pField)));
            return pWriter;
        }

        // Each SyncVar of the object: the index of its behaviour among the object's, the behaviour and the field.
        private static void ForEachSyncVar(NetworkIdentity pIdentity, System.Action<int, NetworkBehaviour, FieldInfo> dVisit)
        {
            NetworkBehaviour[] vBehaviours = pIdentity.GetComponents<NetworkBehaviour>();
            for (int i = 0; i < vBehaviours.Length; i++)
            {
                foreach (FieldInfo pField in Weaver.SyncVars(vBehaviours[i].GetType()))
                    dVisit(i, vBehaviours[i], pField);
            }
        }

        private static void WriteSyncVar(NetworkWriter pWriter, int iBehaviour, FieldInfo pField, byte[] vValue)
        {
            pWriter.WritePackedUInt32((uint)iBehaviour);
            pWriter.Write(pField.Name);
            pWriter.WriteBytes(vValue);
        }

        internal static void SendToRemote(NetworkWriter pWriter)
        {
            foreach (Link pLink in m_dLinks.Values)
                pLink.Send(pWriter);
        }

        /// <summary>
        /// Each frame: clients that connected get every spawned object, their messages are taken in (a request for a
        /// player, commands), those that left are dropped, and SyncVars that changed go out.
        /// </summary>
        internal static void Update()
        {
            if (!active)
                return;
            Link pNewLink;
            while (m_pListener.TryAccept(out pNewLink))
            {
                NetworkConnection pConnection = new NetworkConnection(0, ++m_iLastConnectionId);
                m_lConnections.Add(pConnection);
                m_dLinks[pConnection] = pNewLink;
                foreach (NetworkIdentity pIdentity in m_dObjects.Values)
                    pNewLink.Send(Spawn(pIdentity, false));
            }
            foreach (NetworkConnection pConnection in new List<NetworkConnection>(m_dLinks.Keys))
            {
                Link pLink = m_dLinks[pConnection];
                NetworkReader pReader;
                while (active && pLink.TryReceive(out pReader))
                    Receive(pConnection, pReader);
                if (active && pLink.IsClosed)
                {
                    m_dLinks.Remove(pConnection);
                    m_lConnections.Remove(pConnection);
                    NetworkManager.singleton.OnServerDisconnect(pConnection);
                }
            }
            if (active)
                SendChangedSyncVars();
        }

        private static void Receive(NetworkConnection pConnection, NetworkReader pReader)
        {
            MessageType eType = (MessageType)pReader.ReadByte();
            NetworkIdentity pIdentity;
            if (eType == MessageType.AddPlayer)
                NetworkManager.singleton.OnServerAddPlayer(pConnection, 0);
            else if (eType == MessageType.Command && m_dObjects.TryGetValue(new NetworkInstanceId(pReader.ReadPackedUInt32()), out pIdentity) && pIdentity != null)
                Weaver.Receive(pIdentity, pReader);
        }

        private static void SendChangedSyncVars()
        {
            foreach (NetworkIdentity pIdentity in new List<NetworkIdentity>(m_dObjects.Values))
            {
                if (pIdentity == null)
                    continue;
                ForEachSyncVar(pIdentity, (i, pBehaviour, pField) =>
                {
                    byte[] vValue = Weaver.Value(pBehaviour, pField);
                    byte[] vOld = pIdentity.m_dSynced[i + pField.Name];
                    if (System.Linq.Enumerable.SequenceEqual(vOld, vValue))
                        return;
                    pIdentity.m_dSynced[i + pField.Name] = vValue;
                    NetworkWriter pWriter = Weaver.Message(MessageType.SyncVar, pIdentity.netId);
                    WriteSyncVar(pWriter, i, pField, vValue);
                    SendToRemote(pWriter);
                    if (HasLocalConnection())
                        Weaver.HostHook(pBehaviour, pField, vOld);
                });
            }
        }

        /// <summary>
        /// Destroys the objects of a connection that left, on the server and every client.
        /// </summary>
        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (NetworkIdentity pIdentity in new List<NetworkIdentity>(m_dObjects.Values))
            {
                if (pIdentity == null || pIdentity.m_pOwner != conn)
                    continue;
                m_dObjects.Remove(pIdentity.netId);
                ClientScene.objects.Remove(pIdentity.netId);
                SendToRemote(Weaver.Message(MessageType.Destroy, pIdentity.netId));
                Object.Destroy(pIdentity.gameObject);
            }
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
            foreach (Link pLink in m_dLinks.Values)
                pLink.Close();
            m_dLinks.Clear();
            m_pListener.Stop();
            active = false;
        }
    }
}
