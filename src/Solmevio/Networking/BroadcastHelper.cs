using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

namespace Solmevio.Networking
{
    /// <summary>
    /// Text messages over UDP on the local network, on one port: sent to every device or to one
    /// address, and received by a BroadcastListener.
    /// </summary>
    public static class BroadcastHelper
    {
        public const int PORT = 47700;

        public static void SendBroadcast(string sMessage)
        {
            Send(sMessage, new IPEndPoint(IPAddress.Broadcast, PORT));
        }

        public static void SendDirect(string sMessage, string sIp)
        {
            Send(sMessage, new IPEndPoint(IPAddress.Parse(sIp), PORT));
        }

        /// <summary>
        /// Starts a listener object that hands each message received to the callback, on the main
        /// thread. Destroying its game object stops it.
        /// </summary>
        public static BroadcastListener Listen(Action<BroadcastMessageData> delOnReceive)
        {
            BroadcastListener pListener = new GameObject("BroadcastListener").AddComponent<BroadcastListener>();
            pListener.StartListening(PORT, delOnReceive);
            return pListener;
        }

        /// <summary>
        /// The device's IPv4 address on the local network; the loopback address when it has none.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            IPAddress[] vAddresses = Dns.GetHostAddresses(Dns.GetHostName());
            for (int i = 0; i < vAddresses.Length; i++)
            {
                if (vAddresses[i].AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(vAddresses[i]))
                {
                    return vAddresses[i].ToString();
                }
            }
            return IPAddress.Loopback.ToString();
        }

        private static void Send(string sMessage, IPEndPoint pEndPoint)
        {
            using (UdpClient pClient = new UdpClient())
            {
                pClient.EnableBroadcast = true;
                byte[] vData = Encoding.UTF8.GetBytes(sMessage);
                pClient.Send(vData, vData.Length, pEndPoint);
            }
        }
    }
}
