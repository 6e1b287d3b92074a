/*
 * Binds a UDP socket to the given port, then on each frame reads the datagrams waiting on it. Each
 * one is decoded as UTF-8 text and passed, with the sender's address, to the callback given at
 * start. The socket belongs to this component and is closed when the component is destroyed.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Solmevio.Networking
{
    /// <summary>
    /// Receives the LAN messages sent to its port and hands them on, one frame's worth at a time.
    /// </summary>
    public class BroadcastListener : MonoBehaviour
    {
        private UdpClient m_pClient;
        private Action<BroadcastMessageData> m_delOnReceive;

        internal void StartListening(int iPort, Action<BroadcastMessageData> delOnReceive)
        {
            m_delOnReceive = delOnReceive;
            try
            {
                m_pClient = new UdpClient();
                // ReuseAddress has to be set before Bind to take effect; it lets other sockets on
                // this device bind the same port.
                m_pClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_pClient.Client.Bind(new IPEndPoint(IPAddress.Any, iPort));
            }
            catch (SocketException e)
            {
                Debug.LogError("[BroadcastListener] Can't listen on port " + iPort + ": " + e.Message);
                // With a null client, Update does nothing and the callback is never called.
                m_pClient = null;
            }
        }

        protected void Update()
        {
            // The loop runs while data is queued, so everything that arrived since the last frame
            // is handled in this one.
            while (m_pClient != null && m_pClient.Available > 0)
            {
                IPEndPoint pSender = new IPEndPoint(IPAddress.Any, 0);
                byte[] vData = m_pClient.Receive(ref pSender);
                if (m_delOnReceive != null)
                {
                    m_delOnReceive(new BroadcastMessageData(Encoding.UTF8.GetString(vData), pSender.Address.ToString()));
                }
            }
        }

        protected void OnDestroy()
        {
            if (m_pClient != null)
            {
                m_pClient.Close();
                m_pClient = null;
            }
        }
    }
}
