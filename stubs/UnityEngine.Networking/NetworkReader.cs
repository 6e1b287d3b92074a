// Stand-in for UNET's message reader and writer (UnityEngine.Networking; outside engine service, not available here): packed unsigned ints (7 bits a byte), 16-bit ints, length-prefixed UTF-8 strings, and bytes for the transport's other values.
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

        internal void Write(byte value)
        {
            m_lBytes.Add(value);
        }

        internal void WriteBytes(byte[] vBytes)
        {
            m_lBytes.AddRange(vBytes);
        }

        /// <summary>
        /// Packs seven bits a byte, low group first, with the high bit set while more follow (300
        /// gives 0xAC 0x02), unlike UNET, which uses a range-based packing (one byte up to 240).
        /// </summary>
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
            // Lengths are cast to ushort without a check, unlike UNET, which throws on strings
            // over its length limit.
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

        internal byte ReadByte()
        {
            return m_vBuffer[m_iPosition++];
        }

        internal byte[] ReadBytes(int iCount)
        {
            byte[] vBytes = new byte[iCount];
            System.Array.Copy(m_vBuffer, m_iPosition, vBytes, 0, iCount);
            m_iPosition += iCount;
            return vBytes;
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
