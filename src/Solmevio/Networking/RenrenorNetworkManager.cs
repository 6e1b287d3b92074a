using Solmevio.Trigger;
using UnityEngine.Networking;

namespace Solmevio.Networking
{
    /// <summary>
    /// The scene's network manager: hands the engine's network callbacks on as NETWORK_EVENTs, which the lobby and
    /// the game listen to. A client has joined once it is connected; the server's match is ready once a player from
    /// another host is added.
    /// </summary>
    public class RenrenorNetworkManager : NetworkManager
    {
        public override void OnStartServer()
        {
            base.OnStartServer();
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnStartServer);
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnStopServer);
        }

        public override void OnStartClient(NetworkClient pClient)
        {
            base.OnStartClient(pClient);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnStartClient, pClient);
        }

        public override void OnStopClient()
        {
            base.OnStopClient();
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnStopClient);
        }

        public override void OnClientConnect(NetworkConnection pConnection)
        {
            base.OnClientConnect(pConnection);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnClientConnect, pConnection);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.ClientJoined, pConnection);
        }

        /// <summary>
        /// Unlike UNET's default, the client is not stopped here: the lobby tries to reconnect and stops it when that
        /// ends, and the game stops it itself once the results are confirmed.
        /// </summary>
        public override void OnClientDisconnect(NetworkConnection pConnection)
        {
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnClientDisconnect, pConnection);
        }

        public override void OnServerAddPlayer(NetworkConnection pConnection, short iPlayerControllerId)
        {
            base.OnServerAddPlayer(pConnection, iPlayerControllerId);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnServerAddPlayer, pConnection);
            if (pConnection.hostId != -1)
            {
                RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.ClientReady, pConnection);
            }
        }

        public override void OnServerDisconnect(NetworkConnection pConnection)
        {
            base.OnServerDisconnect(pConnection);
            RenrenorTriggerManager.TriggerEvent(NETWORK_EVENT.OnServerDisconnect, pConnection);
        }
    }
}
