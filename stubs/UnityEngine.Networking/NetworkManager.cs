// Stand-in for UNET's NetworkManager (UnityEngine.Networking; outside engine service, not available here): starts and stops a host in this process (server plus its own client, which gets the player object); a client can reach only a server in this process.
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
        /// The only server reachable from here is one running in this process without its own
        /// client yet. Any other connection fails a frame later with a disconnect, as a refused
        /// connection would.
        /// </summary>
        public NetworkClient StartClient()
        {
            client = new NetworkClient();
            isNetworkActive = true;
            OnStartClient(client);
            if (NetworkServer.active && !NetworkServer.HasLocalConnection())
                ConnectLocalClient();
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
        /// Only a remote client can disconnect from the server, and none reaches this process.
        /// </summary>
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
        }
    }
}
