// Stand-in for UNET's transport (UnityEngine.Networking; outside engine service, not available here): one TCP link on
// loopback carries a connection's messages, each framed by its length; a thread reads them and the frame loop takes
// them in. A server listens on a free loopback port, which the matchmaker stand-in hands to the clients of its match.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    internal enum MessageType : byte
    {
        AddPlayer = 1,
        Command = 2,
        Spawn = 3,
        Rpc = 4,
        SyncVar = 5,
        Destroy = 6
    }

    internal sealed class Link
    {
        private static int s_iOpen;

        // Links open in this process (the host keeps frames in step with real time while there are some).
        internal static int Open
        {
            get { return s_iOpen; }
        }

        private readonly TcpClient m_pClient;
        private readonly NetworkStream m_pStream;
        private readonly ConcurrentQueue<byte[]> m_qInbox = new ConcurrentQueue<byte[]>();
        private volatile bool m_bClosed;
        private int m_iReleased;

        internal Link(TcpClient pClient)
        {
            m_pClient = pClient;
            m_pClient.NoDelay = true;
            m_pStream = pClient.GetStream();
            Interlocked.Increment(ref s_iOpen);
            Thread pReader = new Thread(Read) { IsBackground = true };
            pReader.Start();
        }

        /// <summary>
        /// A link to the server listening on this machine's port; null if nothing answers there.
        /// </summary>
        internal static Link Connect(int iPort)
        {
            if (iPort <= 0)
                return null;
            TcpClient pClient = new TcpClient();
            try
            {
                pClient.Connect(IPAddress.Loopback, iPort);
                return new Link(pClient);
            }
            catch (SocketException)
            {
                pClient.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Closed once the other side has gone or Close was called, and every message that came before is taken.
        /// </summary>
        internal bool IsClosed
        {
            get { return m_bClosed && m_qInbox.IsEmpty; }
        }

        internal bool TryReceive(out NetworkReader pReader)
        {
            byte[] vMessage;
            pReader = m_qInbox.TryDequeue(out vMessage) ? new NetworkReader(vMessage) : null;
            return pReader != null;
        }

        internal void Send(NetworkWriter pWriter)
        {
            if (m_bClosed)
                return;
            byte[] vMessage = pWriter.ToArray();
            byte[] vFrame = new byte[vMessage.Length + 4];
            BitConverter.GetBytes(vMessage.Length).CopyTo(vFrame, 0);
            vMessage.CopyTo(vFrame, 4);
            try
            {
                m_pStream.Write(vFrame, 0, vFrame.Length);
            }
            catch (IOException)
            {
                Close();
            }
            catch (ObjectDisposedException)
            {
                Close();
            }
        }

        internal void Close()
        {
            m_bClosed = true;
            m_pClient.Dispose();
            if (Interlocked.Exchange(ref m_iReleased, 1) == 0)
                Interlocked.Decrement(ref s_iOpen);
        }

        private void Read()
        {
            try
            {
                byte[] vLength = new byte[4];
                while (ReadExactly(vLength))
                {
                    byte[] vMessage = new byte[BitConverter.ToInt32(vLength, 0)];
                    if (!ReadExactly(vMessage))
                        break;
                    m_qInbox.Enqueue(vMessage);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Close();
        }

        private bool ReadExactly(byte[] vBuffer)
        {
            int iRead = 0;
            while (iRead < vBuffer.Length)
            {
                int iCount = m_pStream.Read(vBuffer, iRead, vBuffer.Length - iRead);
                if (iCount == 0)
                    return false;
                iRead += iCount;
            }
            return true;
        }
    }

    /// <summary>
    /// The server's socket: links from clients that connected, taken in by the frame loop.
    /// </summary>
    internal sealed class Listener
    {
        private readonly TcpListener m_pListener = new TcpListener(IPAddress.Loopback, 0);
        private readonly ConcurrentQueue<Link> m_qAccepted = new ConcurrentQueue<Link>();

        internal Listener()
        {
            m_pListener.Start();
            Thread pAccept = new Thread(Accept) { IsBackground = true };
            pAccept.Start();
        }

        internal int Port
        {
            get { return ((IPEndPoint)m_pListener.LocalEndpoint).Port; }
        }

        internal bool TryAccept(out Link pLink)
        {
            return m_qAccepted.TryDequeue(out pLink);
        }

        internal void Stop()
        {
            m_pListener.Stop();
            Link pLink;
            while (m_qAccepted.TryDequeue(out pLink))
                pLink.Close();
        }

        private void Accept()
        {
            try
            {
                while (true)
                    m_qAccepted.Enqueue(new Link(m_pListener.AcceptTcpClient()));
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
