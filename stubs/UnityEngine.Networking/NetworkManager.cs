// Stand-in for UNET's NetworkManager (UnityEngine.Networking; outside engine service, not available here): starts and stops a host (server plus its own client, which gets the player object) or a client of a server in this process or of a match's host on this machine, and moves their messages each frame.
using System.Collections;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public MatchInfo matchInfo;
        public NetworkClient client;

        public bool isNetworkActive { get; private set; }

        protected virtual void Awake()
        {
            singleton = this;
            Weaver.Patch();
        }

        private void Update()
        {
            NetworkServer.Update();
            if (client == null || client.m_pLink == null)
                return;
            Link pLink = client.m_pLink;
            if (client.connection == null && !pLink.IsClosed)
            {
                client.connection = new NetworkConnection(0, 1);
                OnClientConnect(client.connection);
            }
            NetworkReader pReader;
            while (client != null && client.m_pLink == pLink && pLink.TryReceive(out pReader))
                ClientScene.Receive(pReader);
            if (client != null && client.m_pLink == pLink && pLink.IsClosed)
            {
                // A disconnect is told once; the client stays until it is stopped.
                NetworkConnection pConnection = client.connection ?? new NetworkConnection(0, 0);
                client.m_pLink = null;
                client.connection = null;
                OnClientDisconnect(pConnection);
            }
        }

        public NetworkClient StartHost(MatchInfo info)
        {
            matchInfo = info;
            return StartHost();
        }

        public virtual NetworkClient StartHost()
        {
            if (NetworkServer.active)
            {
                Debug.LogError("StartHost: a server is already running.");
                return null;
            }
            NetworkServer.Listen();
            if (matchInfo != null)
                NetworkMatch.SetPort(matchInfo.networkId, NetworkServer.port);
            isNetworkActive = true;
            OnStartServer();
            client = new NetworkClient();
            OnStartClient(client);
            ConnectLocalClient();
            return client;
        }

        public NetworkClient StartClient(MatchInfo info)
        {
            matchInfo = info;
            return StartClient();
        }

        /// <summary>
        /// Reaches a server running in this process without its own client yet, else the host of the
        /// match on this machine (connected on the next frame). Any other connection fails a frame
        /// later with a disconnect, as a refused connection would.
        /// </summary>
        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            isNetworkActive = true;
            OnStartClient(client);
            if (NetworkServer.active && !NetworkServer.HasLocalConnection())
                ConnectLocalClient();
            else if (matchInfo != null && (client.m_pLink = Link.Connect(NetworkMatch.GetPort(matchInfo.networkId))) != null)
                return client;
            else
                StartCoroutine(RefuseConnection(client));
            return client;
        }

        public bool IsClientConnected()
        {
            return client != null && client.isConnected;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active)
                return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null && client.m_pLink != null)
                client.m_pLink.Close();
            foreach (NetworkIdentity pIdentity in new System.Collections.Generic.List<NetworkIdentity>(ClientScene.objects.Values))
            {
                if (pIdentity != null)
                    Destroy(pIdentity.gameObject);
            }
            ClientScene.objects.Clear();
            client = null;
            matchInfo = null;
            isNetworkActive = false;
        }

        private void ConnectLocalClient()
        {
            client.connection = NetworkServer.AddLocalConnection();
            OnClientConnect(client.connection);
        }

        private IEnumerator RefuseConnection(NetworkClient pClient)
        {
            yield return null;
            if (client == pClient)
                OnClientDisconnect(new NetworkConnection(0, 0));
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStopServer()
        {
        }

        public virtual void OnStartClient(NetworkClient client)
        {
        }

        public virtual void OnStopClient()
        {
        }

        /// <summary>
        /// By default the connected client asks the server for its player object.
        /// </summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            if (client != null && client.m_pLink != null)
            {
                NetworkWriter pWriter = new NetworkWriter();
                pWriter.Write((byte)MessageType.AddPlayer);
                client.m_pLink.Send(pWriter);
            }
            else
                OnServerAddPlayer(conn, 0);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        /// <summary>
        /// By default the server makes a copy of the player prefab for the connection.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager.");
                return;
            }
            GameObject pPlayer = (GameObject)Instantiate(playerPrefab);
            NetworkServer.AddPlayerForConnection(conn, pPlayer, playerControllerId);
        }

        /// <summary>
        /// By default the player objects of a client that left are destroyed.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            NetworkServer.DestroyPlayersForConnection(conn);
        }
    }
}
