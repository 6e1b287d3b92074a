// Stand-in for the engine's Texture, Texture2D and TextureFormat (engine not available here): a texture knows its size and
// keeps the encoded image it was loaded from; pixels are not decoded and nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        byte[] m_Png;

        // Blank textures (placeholder art) are made by the stand-in itself.
        internal Texture2D() : this(0, 0, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        // Takes the size of a PNG or JPEG image; false (and the texture unchanged) for anything else.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            bool bPng = ReadPngSize(data, out w, out h);
            if (!bPng && !ReadJpegSize(data, out w, out h))
                return false;
            width = w;
            height = h;
            m_Png = bPng ? (byte[])data.Clone() : null;
            return true;
        }

        // The PNG image it was loaded from, or else a blank (transparent) PNG of its size.
        public byte[] EncodeToPNG()
        {
            if (m_Png != null) return (byte[])m_Png.Clone();
            return EncodeBlankPng(Math.Max(width, 1), Math.Max(height, 1));
        }

        static bool ReadPngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] vSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < vSignature.Length; i++)
                if (data[i] != vSignature[i]) return false;
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        static bool ReadJpegSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < data.Length)
            {
                if (data[i] != 0xFF) return false;
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                // Start-of-frame markers carry the image size.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (data[i + 5] << 8) | data[i + 6];
                    w = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        static byte[] EncodeBlankPng(int w, int h)
        {
            MemoryStream pRaw = new MemoryStream();
            using (ZLibStream pZip = new ZLibStream(pRaw, CompressionLevel.Optimal, true))
            {
                // Each row: filter byte 0, then w RGBA pixels of zero.
                byte[] vRow = new byte[1 + w * 4];
                for (int y = 0; y < h; y++) pZip.Write(vRow, 0, vRow.Length);
            }
            MemoryStream pPng = new MemoryStream();
            pPng.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] vHeader = new byte[13];
            WriteInt(vHeader, 0, w);
            WriteInt(vHeader, 4, h);
            vHeader[8] = 8;   // bits per channel
            vHeader[9] = 6;   // RGBA
            WriteChunk(pPng, "IHDR", vHeader);
            WriteChunk(pPng, "IDAT", pRaw.ToArray());
            WriteChunk(pPng, "IEND", new byte[0]);
            return pPng.ToArray();
        }

        static void WriteChunk(Stream pStream, string sType, byte[] vData)
        {
            byte[] vBuffer = new byte[12 + vData.Length];
            WriteInt(vBuffer, 0, vData.Length);
            for (int i = 0; i < 4; i++) vBuffer[4 + i] = (byte)sType[i];
            Buffer.BlockCopy(vData, 0, vBuffer, 8, vData.Length);
            WriteInt(vBuffer, 8 + vData.Length, (int)Crc32(vBuffer, 4, 4 + vData.Length));
            pStream.Write(vBuffer, 0, vBuffer.Length);
        }

        static void WriteInt(byte[] vBuffer, int iOffset, int iValue)
        {
            vBuffer[iOffset] = (byte)(iValue >> 24);
            vBuffer[iOffset + 1] = (byte)(iValue >> 16);
            vBuffer[iOffset + 2] = (byte)(iValue >> 8);
            vBuffer[iOffset + 3] = (byte)iValue;
        }

        static uint Crc32(byte[] vData, int iOffset, int iCount)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = iOffset; i < iOffset + iCount; i++)
            {
                crc ^= vData[i];
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return ~crc;
        }
    }
}
