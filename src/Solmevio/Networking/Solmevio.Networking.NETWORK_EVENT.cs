namespace Solmevio.Networking
{
    /// <summary>
    /// Client and server lifecycle events, plus lobby, reconnect and join failures. The names
    /// after OnJoinFailed are either events of their own (ClientJoined to StartClientFailed) or the
    /// same events under the names other listeners use.
    /// </summary>
    public enum NETWORK_EVENT
    {
        OnClientConnect,
        OnClientDisconnect,
        OnServerAddPlayer,
        OnServerRemovePlayer,
        OnServerDisconnect,
        OnStartServer,
        OnStopServer,
        OnStartClient,
        OnStopClient,
        OnLobbyDataReceive,
        OnReconnect,
        OnJoinFailed,
        ClientJoined,
        ClientReady,
        ClientIsFull,
        StartClientFailed,
        StopClient = OnStopClient,
        ClientStopped = OnStopClient,
        DisconnectedFromServer = OnClientDisconnect,
        ClientReconnect = OnReconnect,
        Reconnected = OnReconnect,
        ReceivedRoomList = OnLobbyDataReceive,
        FindMatchFailed = OnJoinFailed,
        StartMatchFailed = OnJoinFailed
    }
}
