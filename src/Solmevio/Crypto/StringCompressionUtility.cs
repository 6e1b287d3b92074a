using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Solmevio.Crypto
{
    /// <summary>
    /// GZip compression of text; the compressed form is base64 text of the GZip data.
    /// </summary>
    public class StringCompressionUtility : IStringCompressionUtility, global::IStringCompressionUtility
    {
        /// <summary>
        /// Whether the text is base64 of GZip data (it starts with the GZip magic bytes).
        /// </summary>
        public bool IsCompressed(string sString)
        {
            if (string.IsNullOrEmpty(sString))
            {
                return false;
            }
            try
            {
                byte[] vData = Convert.FromBase64String(sString);
                return vData.Length > 2 && vData[0] == 0x1F && vData[1] == 0x8B;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public string Compress(string sString)
        {
            return Convert.ToBase64String(CompressBytes(Encoding.UTF8.GetBytes(sString)));
        }

        public string UnCompress(string sString)
        {
            return Encoding.UTF8.GetString(UnCompressBytes(Convert.FromBase64String(sString)));
        }

        internal static byte[] CompressBytes(byte[] vData)
        {
            using (MemoryStream pStream = new MemoryStream())
            {
                using (GZipStream pZip = new GZipStream(pStream, CompressionMode.Compress))
                {
                    pZip.Write(vData, 0, vData.Length);
                }
                return pStream.ToArray();
            }
        }

        internal static byte[] UnCompressBytes(byte[] vData)
        {
            using (GZipStream pZip = new GZipStream(new MemoryStream(vData), CompressionMode.Decompress))
            using (MemoryStream pResult = new MemoryStream())
            {
                pZip.CopyTo(pResult);
                return pResult.ToArray();
            }
        }
    }
}
