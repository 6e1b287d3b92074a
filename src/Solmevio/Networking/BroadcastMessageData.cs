namespace Solmevio.Networking
{
    /// <summary>
    /// A LAN message received, with the address it came from.
    /// </summary>
    public class BroadcastMessageData
    {
        public string m_sMessage;
        public string m_sSenderIp;

        public BroadcastMessageData(string sMessage, string sSenderIp)
        {
            m_sMessage = sMessage;
            m_sSenderIp = sSenderIp;
        }

        /// <summary>
        /// Whether this device sent it; broadcasts reach their sender too.
        /// </summary>
        public bool IsSender()
        {
            return m_sSenderIp == BroadcastHelper.GetLocalIPAddress();
        }
    }
}
