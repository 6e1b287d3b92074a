// Stand-in for UNET's message reader and writer (UnityEngine.Networking; outside engine service, not available here): packed unsigned ints (7 bits a byte), 16-bit ints and length-prefixed UTF-8 strings.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class NetworkWriter
    {
        private readonly List<byte> m_lBytes = new List<byte>();

        public byte[] ToArray()
        {
            return m_lBytes.ToArray();
        }

        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                m_lBytes.Add((byte)(value | 0x80));
                value >>= 7;
            }
            m_lBytes.Add((byte)value);
        }

        public void Write(ushort value)
        {
            m_lBytes.Add((byte)value);
            m_lBytes.Add((byte)(value >> 8));
        }

        /// <summary>
        /// A null string is written as an empty one.
        /// </summary>
        public void Write(string value)
        {
            byte[] vBytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Write((ushort)vBytes.Length);
            m_lBytes.AddRange(vBytes);
        }
    }

    public class NetworkReader
    {
        private readonly byte[] m_vBuffer;
        private int m_iPosition;

        public NetworkReader(byte[] buffer)
        {
            m_vBuffer = buffer;
        }

        public uint ReadPackedUInt32()
        {
            uint uValue = 0;
            int iShift = 0;
            byte bByte;
            do
            {
                bByte = m_vBuffer[m_iPosition++];
                uValue |= (uint)(bByte & 0x7F) << iShift;
                iShift += 7;
            } while ((bByte & 0x80) != 0);
            return uValue;
        }

        public ushort ReadUInt16()
        {
            ushort uValue = (ushort)(m_vBuffer[m_iPosition] | (m_vBuffer[m_iPosition + 1] << 8));
            m_iPosition += 2;
            return uValue;
        }

        public string ReadString()
        {
            int iLength = ReadUInt16();
            string sValue = Encoding.UTF8.GetString(m_vBuffer, m_iPosition, iLength);
            m_iPosition += iLength;
            return sValue;
        }
    }
}
