namespace Solmevio.Networking
{
    /// <summary>
    /// Client and server lifecycle events, plus lobby, reconnect and join failures.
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
        OnJoinFailed
    }
}
