/*
 * Finds, hosts and joins multiplayer game rooms through up to three sources: LAN broadcast
 * messages, an HTTP web service and Unity's matchmaking service. All three feed one room list,
 * which fills in as replies arrive. In Start, the component registers itself as the static
 * instance and subscribes to network events from RenrenorTriggerManager. Those handlers track the
 * hosted room and the joined room, keep player counts, and announce changes over broadcast and the
 * web service. When a client drops, or the server loses a connection, and auto-reconnect is on, a
 * coroutine retries or waits until the shared timeout runs out. It ends by raising OnReconnect or
 * by calling CancelReconnect. Start must run before the other public methods, because it creates
 * the room list and the timeout timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solmevio.Utils;
using Solmevio.JSON;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;
using Solmevio.Trigger;
using System;

namespace Solmevio.Networking
{
    /// <summary>
    /// Subclasses can override GetWebServiceUrl, GetPlayerName, ShowLoading and CloseLoading to
    /// supply the service address, the room key and a loading indicator.
    /// </summary>
    public class RenrenorLobbyController : MonoBehaviour
    {
        /// <summary>
        /// Set in Start, so GetInstance returns null until then; a later instance's Start replaces
        /// it.
        /// </summary>
        protected static RenrenorLobbyController m_pInstance;

        /// <summary>
        /// Passed to every matchmaking request (list, create, join, destroy, set attributes).
        /// Matches are listed and joined only within the same request domain.
        /// </summary>
        protected static int m_iRequestDomain = 0;

        [Header("Game Search Places")]
        [Tooltip("Searches for Local Area Network")]
        public bool m_bLan;

        [Tooltip("Searches for Webservice's game rooms")]
        public bool m_bWebService;

        /// <summary>
        /// Start applies this value through SetMatchMakingEnabled. Assigning the field later
        /// without that method neither adds nor removes the NetworkMatch component.
        /// </summary>
        [Tooltip("Searches for Unity's MatchMaking game rooms")]
        public bool m_bMatchMaking;

        // Client fields
        protected BroadcastListener m_pBroadcastListener;
        /// <summary>
        /// The room this process hosts. OnStartServer creates it, and CloseConnection clears it
        /// when the server stops.
        /// </summary>
        protected GameLobbyData m_pLobbyData;
        /// <summary>
        /// The room joined or hosted. ConnectTo sets it before the connection exists, so
        /// IsConnected is already true during a connection attempt. TryReconnect retries against
        /// this room.
        /// </summary>
        protected GameLobbyData m_pConnectedLobbyData;
        /// <summary>
        /// Rooms gathered from every source. Refresh and RequesMatchRooms clear it, and
        /// TriggerRoomReceive appends without merging, so a room announced twice appears twice.
        /// </summary>
        protected List<GameLobbyData> m_lLobbyData;

        /// <summary>
        /// One timer shared by _FindMatch, TryReconnect and WaitClientReconnect. Each of them
        /// resets it, which restarts the deadline for any other one still running.
        /// </summary>
        protected RealTimeCooldown m_pTimerTimeout;
        /// <summary>
        /// Holds the running TryReconnect or WaitClientReconnect coroutine. A non-null value means
        /// reconnecting, and it stops a second reconnect coroutine from starting.
        /// </summary>
        protected Coroutine m_pCoroutineReconnection;
        protected bool m_bAutoReconnect;

        /// <summary>
        /// Endpoint names are appended directly to this base, so it must end with a slash.
        /// </summary>
        public string m_sWebService = "http://203.0.113.10/olympic-runner-server/www/api/index.php/";
        /// <summary>
        /// Only SetMatchMakingEnabled creates or destroys this; while it is null, every matchmaking
        /// call guarded by it is skipped.
        /// </summary>
        protected NetworkMatch m_pNetworkMatch = null;

        /// <summary>
        /// Filled by GetPublicIp and set to null when that request fails. _ConnectTo compares it
        /// with a room's public address, and OnStartServer stores it in the hosted room.
        /// </summary>
        protected string m_sPublicIP;

        public static RenrenorLobbyController GetInstance()
        {
            return m_pInstance;
        }

        // Use this for initialization
        protected void Start()
        {
            m_pInstance = this;

            m_lLobbyData = new List<GameLobbyData>();

            // Defaults are a 30-second timeout with auto-reconnect on; a timeout set before Start
            // is replaced here.
            SetReconnectTimeout(30);
            SetAutoReconnect(true);

            // OnStopServer and OnStopClient share OnNetworkStop; CloseConnection later tells them
            // apart by the event type.
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnClientConnect, OnClientConnect);
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnClientDisconnect, OnClientDisconnect);
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnStopServer, OnNetworkStop);
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnStopClient, OnNetworkStop);

            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnStartServer, OnStartServer);

            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnServerAddPlayer, OnServerAddPlayer);
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnServerDisconnect, OnServerDisconnect);

            // The listener is created only when LAN search is on. The null check keeps a listener
            // that already exists.
            if (m_bLan && m_pBroadcastListener == null)
            {
                m_pBroadcastListener = BroadcastHelper.Listen(OnReceiveBroadcast);
            }

            // When the inspector flag is set, this adds the NetworkMatch component.
            SetMatchMakingEnabled(m_bMatchMaking);
        }

        protected void OnDestroy()
        {
            // The web-service room entry is removed here only when a LAN listener was created.
            if (m_pBroadcastListener != null)
            {
                Destroy(m_pBroadcastListener.gameObject);

                RemoveMyRoom();
            }
            RenrenorTriggerManager.RemoveEvent(this);
            // Stops the host or client and cancels any reconnect coroutine.
            StopConnection();
        }

        protected void Reset()
        {
        }

        /* Public methods */

        public void CreateHost()
        {
            // _CreateHost first waits for the public IP lookup, so that OnStartServer can copy
            // m_sPublicIP into the room data.
            StartCoroutine(_CreateHost());
        }

        public void CreateHostMatch()
        {
            // Creates an unnamed matchmaking room; the host itself starts later, in OnMatchCreate,
            // once creation succeeds.
            CreateMatchRoom();
        }

        public void ConnectTo(GameLobbyData pData)
        {
            // Stored before connecting so that OnJoinMatch can attach the MatchInfo to it and
            // TryReconnect knows which room to retry.
            m_pConnectedLobbyData = pData;
            StartCoroutine(_ConnectTo(pData));
        }

        /// <summary>
        /// Creates a match when none exists; JoinIfExists differs only in passing false here.
        /// </summary>
        public void CreateOrJoin(BaseGameLobbyName pLobbyName, Action<FIND_MATCH_STATE> delOnFinish = null)
        {
            StartCoroutine(_FindMatch(pLobbyName, delOnFinish, true));
        }

        public void JoinIfExists(BaseGameLobbyName pLobbyName, Action<FIND_MATCH_STATE> delOnFinish = null)
        {
            StartCoroutine(_FindMatch(pLobbyName, delOnFinish, false));
        }

        /// <summary>
        /// Asks matchmaking for at most one match with this name, waits for the reply or the
        /// timeout, then joins or creates. Example: if no match exists, CreateOrJoin reaches
        /// Created, calls CreateMatchRoom(name) and reports Created. JoinIfExists in the same case
        /// leaves eState at Error. A timeout also reports Error. This method has no guard for a
        /// missing NetworkMatch.
        /// </summary>
        protected IEnumerator _FindMatch(BaseGameLobbyName pLobbyName, Action<FIND_MATCH_STATE> delOnFinish, bool bCreateIfEmpty)
        {
            if (pLobbyName == null)
            {
                Debug.LogError("Must have a GameLobbyName to CreateOrJoin!");
                yield break;
            }

            string sParam = pLobbyName.ToMatchName();
            bool bWaiting = true;
            GameLobbyData pGameLobbyData = null;
            FIND_MATCH_STATE eState = FIND_MATCH_STATE.Error;

            // Gives the wait loop below the full timeout.
            m_pTimerTimeout.Reset();
            // The arguments are page 0, page size 1, the name filter, private matches filtered
            // out, Elo target 0, and the shared domain.
            m_pNetworkMatch.ListMatches(0, 1, sParam, true, 0, GetRequestDomain(), delegate (bool success, string extendedInfo, List<MatchInfoSnapshot> responseData)
            {
                bWaiting = false;
                if (success)
                {
                    if (responseData.Count > 0)
                    {
                        pGameLobbyData = new GameLobbyData(responseData[0]);
                        eState = FIND_MATCH_STATE.Joined;
                    }
                    else if (bCreateIfEmpty)
                    {
                        eState = FIND_MATCH_STATE.Created;
                    }
                }
                else
                {
                    eState = FIND_MATCH_STATE.Error;
                }
            });

            // Timeout is checked only after a yield, so the wait always lasts at least one frame.
            // A reply arriving after the timeout changes locals that are no longer read.
            while (bWaiting)
            {
                yield return null;

                if (IsTimeout())
                {
                    bWaiting = false;
                }
            }

            // Creating or joining happens before delOnFinish runs. Joined means the connection has
            // been started, not that it has finished.
            if (eState == FIND_MATCH_STATE.Created)
            {
                CreateMatchRoom(pLobbyName);
            }
            else if (eState == FIND_MATCH_STATE.Joined)
            {
                ConnectTo(pGameLobbyData);
            }

            if (delOnFinish != null)
            {
                delOnFinish.Invoke(eState);
            }
        }

        /// <summary>
        /// Only an active server with a matchmaking room changes the listing. isListed is set to
        /// !bClosed, so closing hides the match from ListMatches. Without a NetworkMatch component
        /// the call does nothing.
        /// </summary>
        public void SetGameClosed(bool bClosed)
        {
            if (m_pNetworkMatch != null)
            {
                if (m_pLobbyData != null)
                {
                    if (NetworkServer.active && m_pLobbyData.GetMatchDesc() != null)
                    {
                        NetworkID networkId = m_pLobbyData.GetMatchDesc().networkId;
                        m_pNetworkMatch.SetMatchAttributes(networkId, !bClosed, GetRequestDomain(), null);
                    }
                }
                else
                {
                    Debug.LogWarning("SetGameClosed can only be called if in a game");
                }
            }
        }

        /// <summary>
        /// Replies arrive asynchronously through TriggerRoomReceive: LAN hosts answer request_who
        /// with response_who, and the web service list comes from _RequestServerLobby. Matchmaking
        /// is queried whenever a NetworkMatch exists, whatever m_bMatchMaking says.
        /// </summary>
        public void Refresh()
        {
            m_lLobbyData.Clear();
            if (m_bLan)
            {
                BroadcastHelper.SendBroadcast("request_who");
            }
            if (m_bWebService)
            {
                RequestServerLobby();
            }

            RequesMatchRooms(null);
        }

        /// <summary>
        /// On a host that has a matchmaking room, the match is destroyed first and the host stops
        /// inside the callback. Otherwise the host stops at once. On a non-server, the client
        /// stops. The reconnect coroutine is cancelled here and again in the callback.
        /// </summary>
        public void StopConnection()
        {
            if (NetworkServer.active)
            {
                bool bClosedUnity = false;
                if (m_pNetworkMatch != null)
                {
                    MatchInfo info = NetworkManager.singleton.matchInfo;
                    if (info != null)
                    {
                        bClosedUnity = true;
                        m_pNetworkMatch.DestroyMatch(info.networkId, GetRequestDomain(), delegate (bool success, string extendedInfo)
                        {
                            if (success)
                            {
                                NetworkManager.singleton.StopHost();
                                CancelReconnectCoroutine();
                            }
                            else
                            {
                                NetworkManager.singleton.StopHost();
                                CancelReconnectCoroutine();
                            }
                        });
                    }
                }
                if (!bClosedUnity)
                {
                    NetworkManager.singleton.StopHost();
                }
            }
            else
            {
                NetworkManager.singleton.StopClient();
            }
            CancelReconnectCoroutine();
        }

        /* Public Methods called by the Server */
        protected IEnumerator _CreateHost()
        {
            yield return StartCoroutine(GetPublicIp());

            NetworkManager singleton = NetworkManager.singleton;
            // Starting the server raises OnStartServer, which reads the public IP fetched above.
            singleton.StartHost();

            // Starts a separate client only when StartHost did not leave the local client
            // connected.
            if (!singleton.IsClientConnected())
                singleton.StartClient();
        }

        /// <summary>
        /// Has three paths. A matchmaking room without MatchInfo is joined through JoinMatch, and
        /// OnJoinMatch then starts the client. One that already has MatchInfo, such as on a
        /// reconnect, starts the client directly. LAN and web-service rooms connect by address.
        /// Exceptions on the matchmaking path are logged and not rethrown.
        /// </summary>
        protected IEnumerator _ConnectTo(GameLobbyData pData)
        {
            if (pData == null)
            {
                Debug.Log("null lobby data");
            }
            else if (pData.IsUnityMatch())
            {
                try
                {
                    if (pData.GetMatchInfo() == null)
                    {
                        if (m_pNetworkMatch != null)
                        {
                            // The arguments are empty password, empty public and private client
                            // addresses, and Elo 0.
                            m_pNetworkMatch.JoinMatch(pData.GetMatchDesc().networkId, string.Empty, string.Empty, string.Empty, 0, GetRequestDomain(), OnJoinMatch);
                        }
                    }
                    else
                    {
                        ClearUnusedSockets();

                        NetworkManager.singleton.StartClient(pData.GetMatchInfo());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }
            }
            else
            {
                //weebservice or lan
                yield return StartCoroutine(GetPublicIp());

                string sIp = pData.GetPublicIp();
                // There is a problem of connecting to public ip on same network.
                // When architime there is no problem, if mobile, we need to connect to local ip.
                if (m_sPublicIP == null || m_sPublicIP == pData.GetPublicIp())
                {
                    sIp = pData.GetIp();
                }
                else
                {
                    sIp = pData.GetPublicIp();
                }

                // Without a public IP lookup result, the local address is used.
                NetworkManager.singleton.networkAddress = sIp;
                NetworkManager.singleton.StartClient();
            }
        }

        protected void OnJoinMatch(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success)
            {
                // Registers the match's access token under its network id before the client
                // starts.
                RenrenorNetworkUtil.SetAccessTokenForNetwork(matchInfo.networkId, new NetworkAccessToken(matchInfo.accessToken.array));
                MatchInfo hostInfo = matchInfo;
                ClearUnusedSockets();

                NetworkManager.singleton.StartClient(hostInfo);

                // Keeping the MatchInfo lets later _ConnectTo calls for this room, such as
                // reconnect attempts, skip JoinMatch.
                m_pConnectedLobbyData.SetMatchInfo(hostInfo);
            }
            else
            {
                RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnJoinFailed);
            }
        }

        private void ClearUnusedSockets()
        {
        }

        public List<GameLobbyData> GetRoomList()
        {
            return m_lLobbyData;
        }

        /* If connected, returns connected room, else null */
        public GameLobbyData GetConnectedLobbyData()
        {
            return m_pConnectedLobbyData;
        }

        /// <summary>
        /// Appends the room and raises OnLobbyDataReceive with it as parameter; null entries pass
        /// through as well. The guard only matters before Start has created the list.
        /// </summary>
        protected void TriggerRoomReceive(GameLobbyData pGameLobbyData)
        {
            if (m_lLobbyData != null)
            {
                m_lLobbyData.Add(pGameLobbyData);
                RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnLobbyDataReceive, pGameLobbyData);
            }
        }

        public bool IsServer()
        {
            bool bReturn = false;

            if (NetworkServer.active)
            {
                bReturn = true;
            }
            return bReturn;
        }

        public bool IsConnected()
        {
            return (m_pConnectedLobbyData != null);
        }

        public bool IsReconnecting()
        {
            return (m_pCoroutineReconnection != null);
        }

        // Called by server or client, will stop connection and stop trying to reconnect
        public void CancelReconnect()
        {
            StopConnection();
            CloseLoading();
            RenrenorTriggerManager.RemoveEvent(OnReconnected);
            if (Network.isClient)
            {
                NetworkManager.singleton.StopClient();
            }

            CancelReconnectCoroutine();
        }

        // This will stop repeating caller with wait time, without disconnecting
        protected void CancelReconnectCoroutine()
        {
            if (m_pCoroutineReconnection != null)
            {
                // Clearing the field makes IsReconnecting false and lets the disconnect handlers
                // start a new attempt.
                StopCoroutine(m_pCoroutineReconnection);
                m_pCoroutineReconnection = null;
            }
        }

        protected void OnClientConnect(RenrenorTriggerEvent pEvent)
        {
        }

        /// <summary>
        /// Starts TryReconnect once per drop, unless one is already running; resetting the timer
        /// gives it the full window.
        /// </summary>
        protected void OnClientDisconnect(RenrenorTriggerEvent pEvent)
        {
            if (m_bAutoReconnect && m_pCoroutineReconnection == null)
            {
                m_pTimerTimeout.Reset();
                m_pCoroutineReconnection = StartCoroutine(TryReconnect());
            }
        }

        protected void OnNetworkStop(RenrenorTriggerEvent pEvent)
        {
            // Runs through Scheduler.Execute. The connection is cleared only when no reconnect
            // coroutine is running by then, so the room data stays available while TryReconnect
            // retries.
            Scheduler.Execute(() =>
            {
                if (m_pCoroutineReconnection == null)
                {
                    CloseConnection(pEvent);
                }
            });
        }

        /// <summary>
        /// Builds the hosted room record: host name from GetPlayerName, local and public IP, one
        /// player (the host) and the "Waiting" state. It is then announced on the LAN and
        /// registered with the web service, keyed by player name.
        /// </summary>
        protected void OnStartServer(RenrenorTriggerEvent pEvent)
        {
            m_pLobbyData = new GameLobbyData();
            string sPlayerName = GetPlayerName();
            m_pLobbyData.SetHostName(sPlayerName);
            m_pLobbyData.SetIp(BroadcastHelper.GetLocalIPAddress());

            m_pLobbyData.SetPublicIp(m_sPublicIP);

            m_pLobbyData.SetPlayerCount(1);
            m_pLobbyData.SetMultiplayer(true);
            m_pLobbyData.SetGameState("Waiting");

            // NetworkManager.singleton.matchInfo is filled when the host was started through
            // OnMatchCreate.
            if (m_bMatchMaking)
                m_pLobbyData.SetMatchInfo(NetworkManager.singleton.matchInfo);

            m_pConnectedLobbyData = m_pLobbyData;

            // Broadcast
            BroadcastUpdateLobby(m_pLobbyData);

            // Webservice
            AddServerLobby(sPlayerName, m_pLobbyData.ToJson());
        }

        protected void OnServerAddPlayer(RenrenorTriggerEvent pEvent)
        {
            bool bPlayerJoinedHost = false;
            NetworkConnection pConnection = pEvent.GetParam<NetworkConnection>(0);
            // Under UNET the host's own local client connection has hostId -1, so it is not
            // counted on top of the initial count of 1.
            if (pConnection != null && pConnection.hostId != -1)
            {
                bPlayerJoinedHost = true;
            }

            if (bPlayerJoinedHost)
            {
                m_pLobbyData.AddPlayerCount(1);
                BroadcastUpdateLobby(m_pLobbyData);
            }
        }

        /// <summary>
        /// Lowers the count, announces it, then, with auto-reconnect on, waits for a connection
        /// with the same connectionId to come back.
        /// </summary>
        protected void OnServerDisconnect(RenrenorTriggerEvent pEvent)
        {
            m_pLobbyData.AddPlayerCount(-1);
            BroadcastUpdateLobby(m_pLobbyData);

            NetworkConnection pConnection = pEvent.GetParam<NetworkConnection>(0);
            if (m_bAutoReconnect && m_pCoroutineReconnection == null)
            {
                m_pTimerTimeout.Reset();
                m_pCoroutineReconnection = StartCoroutine(WaitClientReconnect(pConnection));
            }
        }

        /// <summary>
        /// True once the shared cooldown is no longer in cooldown after its last Reset.
        /// </summary>
        protected bool IsTimeout()
        {
            bool bTimeout = false;

            if (!m_pTimerTimeout.IsInCooldown())
            {
                bTimeout = true;
            }

            return bTimeout;
        }

        public float GetTimeoutRemaining()
        {
            // Returns 0 while no timer exists.
            float fReturn = 0f;
            if (m_pTimerTimeout != null)
            {
                fReturn = m_pTimerTimeout.GetRemaining();
            }
            return fReturn;
        }

        public void SetReconnectTimeout(float fTime)
        {
            // Replaces the timer object; running loops read the new one on their next IsTimeout
            // call.
            m_pTimerTimeout = new RealTimeCooldown(fTime);
        }

        /// <summary>
        /// Polls NetworkServer.connections each frame for a non-null entry with the dropped
        /// connection's id. A match clears the coroutine field and raises OnReconnect. A timeout
        /// calls CancelReconnect, which stops the host.
        /// </summary>
        protected IEnumerator WaitClientReconnect(NetworkConnection pConnection)
        {
            ShowLoading();
            bool bReconnected = false;

            yield return null;
            do
            {
                ReadOnlyCollection<NetworkConnection> lConnections = NetworkServer.connections;
                for (int i = 0; i < lConnections.Count; ++i)
                {
                    if (lConnections[i] != null)
                    {
                        if (lConnections[i].connectionId == pConnection.connectionId)
                        {
                            bReconnected = true;
                            break;
                        }
                    }
                }

                yield return null;
                // The check comes after the yield, so a match found this frame still costs one
                // more frame before leaving.
                if (bReconnected)
                {
                    break;
                }
            } while (!IsTimeout());

            yield return null;
            if (bReconnected)
            {
                m_pCoroutineReconnection = null;
                RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnReconnect);
            }
            else
            {
                CancelReconnect();
            }
        }

        /* Called by Client */
        protected IEnumerator TryReconnect()
        {
            // Without a room there is nothing to retry. m_pCoroutineReconnection keeps the handle
            // of this finished coroutine until CancelReconnectCoroutine clears it.
            if (m_pConnectedLobbyData == null)
            {
                Debug.LogError("Can't reconnet to null room");
                yield break;
            }

            ShowLoading();
            float fTimeStart = Time.realtimeSinceStartup;

            // Removing first keeps the handlers from being registered twice across attempts.
            RenrenorTriggerManager.RemoveEvent(OnReconnected);
            // We need to know if we are connected (done by OnClientConnect or OnServerAddPlayer)
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnClientConnect, OnReconnected);
            RenrenorTriggerManager.AddEvent(NETWORK_EVENT.OnServerAddPlayer, OnReconnected);

            GameLobbyData pData = m_pConnectedLobbyData;
            do
            {
                // Success is not detected in this loop. OnReconnected runs on OnClientConnect or
                // OnServerAddPlayer and stops this coroutine.
                yield return StartCoroutine(_ConnectTo(pData));

                bool bDelayNextRetry = false;
                if (pData.IsUnityMatch())
                {
                    if (!NetworkManager.singleton.isNetworkActive)
                    {
                        bDelayNextRetry = true;
                    }
                }
                else if (!NetworkManager.singleton.isNetworkActive)
                {
                    bDelayNextRetry = true;
                }

                // An attempt that leaves the network inactive waits 2 seconds of real time. With
                // the 30-second default, that allows roughly 15 tries, fewer when the public IP
                // lookup is slow.
                if (bDelayNextRetry)
                {
                    yield return new WaitForSecondsRealtime(2f);
                }
                else
                {
                    yield return null;

                    // While connecting or connected, it waits here. If the network drops before
                    // success, the outer loop tries again.
                    while (NetworkManager.singleton.isNetworkActive)
                    {
                        if (IsTimeout())
                        {
                            break;
                        }
                        yield return null;
                    }
                }
            } while (!IsTimeout());
            // Reaching this point means the timeout ran out without OnReconnected firing.
            CancelReconnect();
        }

        /* Event trigger from Client */
        protected void OnReconnected(RenrenorTriggerEvent pEvent)
        {
            CloseLoading();
            // This stops every coroutine started on this component, including the retry loop and
            // any _FindMatch in progress.
            StopAllCoroutines();

            m_pCoroutineReconnection = null;
            RenrenorTriggerManager.RemoveEvent(OnReconnected);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnReconnect);
        }

        /// <summary>
        /// Forgets the joined room. When the server stops, it also broadcasts the "Destroyed" state
        /// on the LAN before dropping the hosted room and removing its web-service entry.
        /// </summary>
        protected void CloseConnection(RenrenorTriggerEvent pEvent)
        {
            m_pConnectedLobbyData = null;
            if (pEvent.GetEventEnum<NETWORK_EVENT>() == NETWORK_EVENT.OnStopServer)
            {
                m_pLobbyData.SetGameState("Destroyed");
                BroadcastUpdateLobby(m_pLobbyData);
                m_pLobbyData = null;
                RemoveMyRoom();
            }
        }

        /// <summary>
        /// The message is "update_lobby" followed by the room JSON; OnReceiveBroadcast strips that
        /// prefix on receipt.
        /// </summary>
        public void BroadcastUpdateLobby(GameLobbyData pGameLobbyData)
        {
            if (m_bLan)
            {
                string message = m_pLobbyData.ToJson();
                BroadcastHelper.SendBroadcast("update_lobby" + message);
            }
        }

        /// <summary>
        /// Handles a text protocol whose message type is given by a prefix. Only an active server
        /// with a room answers "request_who", sending "response_who" plus its JSON directly to the
        /// sender's IP. Both "response_who" and "update_lobby" carry room JSON after the prefix and
        /// add that room to the list. Messages this process sent itself are ignored.
        /// </summary>
        protected void OnReceiveBroadcast(BroadcastMessageData pMessage)
        {
            if (pMessage.IsSender())
            {
                return;
            }

            string sResponse = null;
            string sMessage = pMessage.m_sMessage;
            if (sMessage.StartsWith("request_who"))
            {
                if (NetworkServer.active)
                {
                    if (m_pLobbyData != null)
                    {
                        sResponse = "response_who";
                        string data = m_pLobbyData.ToJson();
                        sResponse += data;
                    }
                }
                else
                {
                    /* Cliente ativo */
                }
            }
            else if (sMessage.StartsWith("response_who"))
            {
                string message = sMessage.Substring("response_who".Length);

                GameLobbyData pGameLobbyData = new GameLobbyData();
                pGameLobbyData.FromJson(message);
                TriggerRoomReceive(pGameLobbyData);
            }
            else if (sMessage.StartsWith("update_lobby"))
            {
                string message = sMessage.Substring("update_lobby".Length);

                GameLobbyData pGameLobbyData = new GameLobbyData();
                pGameLobbyData.FromJson(message);
                TriggerRoomReceive(pGameLobbyData);
            }

            if (!string.IsNullOrEmpty(sResponse))
            {
                BroadcastHelper.SendDirect(sResponse, pMessage.m_sSenderIp);
            }
        }

        protected virtual string GetWebServiceUrl()
        {
            return m_sWebService;
        }

        public void RemoveMyRoom()
        {
            string sPlayerName = GetPlayerName();
            RemoveServerLobby(sPlayerName);
        }

        protected IEnumerator GetPublicIp()
        {
            // Asks the web service for this machine's public address. A failed request leaves
            // m_sPublicIP null.
            string sUrl = GetWebServiceUrl() + "ProcessTestGetPublicIp";
            WWW pRequest = new WWW(sUrl);

            yield return pRequest;
            if (!string.IsNullOrEmpty(pRequest.error))
            {
                m_sPublicIP = null;
            }
            else
            {
                m_sPublicIP = ExtractIp(pRequest.text);
            }
        }

        /// <summary>
        /// Accepts two reply formats. For HTML it takes the text starting two characters after the
        /// first colon, up to the next '&lt;': "&lt;html&gt;IP: abc&lt;/html&gt;" yields "abc".
        /// Anything else is parsed as JSON and the "result" field is returned.
        /// </summary>
        protected string ExtractIp(string sRawResponse)
        {
            sRawResponse = sRawResponse.Trim();
            string sReturn = "null";

            if (sRawResponse.StartsWith("<html>"))
            {
                int b = sRawResponse.IndexOf(':') + 2;
                int e = sRawResponse.IndexOf('<', b);
                sReturn = sRawResponse.Substring(b, e - b);
            }
            else
            {
                JsonObjectHelper jsonObjectHelper = new JsonObjectHelper(sRawResponse);
                sReturn = jsonObjectHelper.GetString("result");
            }

            return sReturn;
        }

        protected void AddServerLobby(string sKey, string sJson)
        {
            if (m_bWebService)
            {
                // The request runs through Scheduler.Execute, and its reply is never read.
                Scheduler.Execute(_AddServerLobby(sKey, sJson));
            }
        }

        protected IEnumerator _AddServerLobby(string sKey, string sJson)
        {
            string sUrl = GetWebServiceUrl() + "ProcessTestAddUser";
            WWWForm pWWWForm = new WWWForm();
            // The key is the player name from OnStartServer; _RemoveServerLobby deletes by the
            // same key.
            pWWWForm.AddField("key", sKey);
            pWWWForm.AddField("json", sJson);

            WWW pWWW = new WWW(sUrl, pWWWForm);
            yield return pWWW;
        }

        protected void RemoveServerLobby(string sKey)
        {
            if (m_bWebService)
            {
                Scheduler.Execute(_RemoveServerLobby(sKey));
            }
        }

        protected IEnumerator _RemoveServerLobby(string sKey)
        {
            string sUrl = GetWebServiceUrl() + "ProcessTestRemoveUser";
            WWWForm pWWWForm = new WWWForm();
            pWWWForm.AddField("key", sKey);
            WWW pWWW = new WWW(sUrl, pWWWForm);
            yield return pWWW;
        }

        protected void RequestServerLobby()
        {
            if (m_bWebService)
            {
                Scheduler.Execute(_RequestServerLobby());
            }
        }

        /// <summary>
        /// Expects JSON whose "result" array holds entries with a "json" string of room data. Every
        /// entry is parsed before any event is raised. On an HTTP error nothing is added.
        /// </summary>
        protected IEnumerator _RequestServerLobby()
        {
            string sUrl = GetWebServiceUrl() + "ProcessTestListUsers";

            WWW pWWW = new WWW(sUrl);
            yield return pWWW;

            if (string.IsNullOrEmpty(pWWW.error))
            {
                JsonObjectHelper pJsonObjectHelper = new JsonObjectHelper(pWWW.text);
                ArrayList lList = pJsonObjectHelper.ToArray("result");
                GameLobbyData[] vLobby = new GameLobbyData[lList.Count];
                for (int i = 0; i < lList.Count; ++i)
                {
                    JsonObjectHelper pData = new JsonObjectHelper(lList[i]);
                    GameLobbyData pGameLobbyData = new GameLobbyData();
                    pGameLobbyData.FromJson(pData.GetString("json"));
                    vLobby[i] = pGameLobbyData;
                }
                for (int i = 0; i < vLobby.Length; ++i)
                {
                    GameLobbyData pLobbyData = vLobby[i];
                    TriggerRoomReceive(pLobbyData);
                }
            }
        }

        /// <summary>
        /// Adds the NetworkMatch component on demand and destroys it when disabled, which switches
        /// off every matchmaking call guarded by the null check.
        /// </summary>
        public void SetMatchMakingEnabled(bool bEnable)
        {
            m_bMatchMaking = bEnable;
            if (bEnable)
            {
                // If matchmaking is enabled froum inspector, we need to create NetworkMatch
                if (m_pNetworkMatch == null)
                {
                    m_pNetworkMatch = gameObject.AddComponent<NetworkMatch>();
                }
            }
            else
            {
                if (m_pNetworkMatch != null)
                {
                    Destroy(m_pNetworkMatch);
                    m_pNetworkMatch = null;
                }
            }
        }

        /// <summary>
        /// Lists up to the first 10 public matches. An empty name filter matches every name.
        /// </summary>
        public void RequesMatchRooms(BaseGameLobbyName pLobbyName = null)
        {
            if (m_pNetworkMatch != null)
            {
                m_lLobbyData.Clear();

                string sNameFilter = string.Empty;
                if (pLobbyName != null)
                {
                    sNameFilter = pLobbyName.ToMatchName();
                }

                m_pNetworkMatch.ListMatches(0, 10, sNameFilter, true, 0, GetRequestDomain(), OnMatchList);
            }
        }

        /// <summary>
        /// Turns each snapshot into a room and adds it. An empty or failed listing adds a single
        /// null entry instead, so listeners still receive one OnLobbyDataReceive.
        /// </summary>
        public void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
        {
            if (success && matches != null)
            {
                GameLobbyData[] voLobby = new GameLobbyData[matches.Count];
                for (int i = 0; i < matches.Count; ++i)
                {
                    MatchInfoSnapshot pMatch = matches[i];
                    GameLobbyData pData = new GameLobbyData(pMatch);
                    voLobby[i] = pData;
                }
                if (voLobby.Length > 0)
                {
                    for (int i = 0; i < voLobby.Length; ++i)
                    {
                        GameLobbyData pLobbyData = voLobby[i];
                        TriggerRoomReceive(pLobbyData);
                    }
                }
                else
                {
                    TriggerRoomReceive(null);
                }
            }
            else
            {
                TriggerRoomReceive(null);
            }
        }

        /// <summary>
        /// Creates a public match for 2 players, with no password and Elo 0. Names longer than 256
        /// characters are logged but still sent.
        /// </summary>
        public void CreateMatchRoom(BaseGameLobbyName pLobbyName = null)
        {
            if (m_pNetworkMatch == null)
                return;

            string sRoomName = string.Empty;
            if (pLobbyName != null)
            {
                sRoomName = pLobbyName.ToMatchName();
            }
            if (sRoomName.Length > 256)
            {// AN O BACKEND VAI CORTAR OS VALORES A PARTIR DE 256 CHARS!!!
                Debug.LogError("Can not create rooms with long names! the given name exceeds the 256 hard limit! use a smaller string to avoid data loss! \nInput name:" + sRoomName);
            }

            m_pNetworkMatch.CreateMatch(sRoomName, 2, true, string.Empty, string.Empty, string.Empty, 0, GetRequestDomain(), OnMatchCreate);
        }

        /// <summary>
        /// On success it registers the access token and starts the host with the match info.
        /// NetworkManager keeps that info, and OnStartServer copies it into the room.
        /// </summary>
        public void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            bool _success = success;
            NetworkID _networkId = matchInfo.networkId;
            string _accessTokenString = matchInfo.accessToken.GetByteString();

            if (_success)
            {
                RenrenorNetworkUtil.SetAccessTokenForNetwork(_networkId, new NetworkAccessToken(_accessTokenString));
                MatchInfo hostInfo = matchInfo;

                NetworkManager.singleton.StartHost(hostInfo);
            }
            else
            {
                Debug.LogError("Create match failed");
            }
        }

        /// <summary>
        /// Static and shared by every instance; set it before any matchmaking call so that hosts
        /// and clients use the same domain.
        /// </summary>
        public static void SetRequestDomain(int iDomain)
        {
            m_iRequestDomain = iDomain;
        }

        public static int GetRequestDomain()
        {
            return m_iRequestDomain;
        }

        /// <summary>
        /// Used both as the host name and as the web-service key. RemoveMyRoom deletes the entry
        /// added by OnStartServer only if this returns the same value both times.
        /// </summary>
        protected virtual string GetPlayerName()
        {
            return "Solmevio";
        }

        /// <summary>
        /// Hooks around reconnect waits; the base versions do nothing.
        /// </summary>
        protected virtual void ShowLoading() { }
        protected virtual void CloseLoading() { }

        /// <summary>
        /// Read only when a disconnect happens; turning it off does not stop a reconnect already
        /// running.
        /// </summary>
        public void SetAutoReconnect(bool bAutoReconnect) {
            m_bAutoReconnect = bAutoReconnect;
        }
    }
}
