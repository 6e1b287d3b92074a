using System.IO;
using System.Security.Cryptography;
using System.Text;
using Solmevio.Crypto;

namespace Solmevio.FileSystem
{
    /// <summary>
    /// Files on the local disk. A file starts with a flags byte (bit 0 compressed, bit 1
    /// encrypted, bit 2 MD5, bit 3 SHA-1); a hashed file then holds the hash length and the hash
    /// of the secret and the data, followed by the data, compressed first and then encrypted.
    /// </summary>
    public class RenrenorLocalFileSystem : IRenrenorFileSystemImplementation
    {
        private const byte FLAG_COMPRESSED = 1;
        private const byte FLAG_ENCRYPTED = 2;
        private const byte FLAG_MD5 = 4;
        private const byte FLAG_SHA_1 = 8;

        protected string m_sRootPath;

        public RenrenorLocalFileSystem(string sRootPath)
        {
            m_sRootPath = sRootPath;
        }

        public void Initialize()
        {
            Directory.CreateDirectory(m_sRootPath);
        }

        public string LoadFileStringContent(RenrenorFileConfig pFileConfig)
        {
            byte[] vData = LoadFileByteContent(pFileConfig);
            return vData != null ? Encoding.UTF8.GetString(vData) : null;
        }

        /// <summary>
        /// Null when the file is missing, fails its hash check or does not decrypt.
        /// </summary>
        public byte[] LoadFileByteContent(RenrenorFileConfig pFileConfig)
        {
            if (!File.Exists(pFileConfig.FullPath))
            {
                return null;
            }

            byte[] vFile = File.ReadAllBytes(pFileConfig.FullPath);
            if (vFile.Length < 1)
            {
                return null;
            }
            byte bFlags = vFile[0];
            int iStart = 1;

            byte[] vHash = null;
            if ((bFlags & (FLAG_MD5 | FLAG_SHA_1)) != 0)
            {
                if (vFile.Length < 2 || vFile.Length < 2 + vFile[1])
                {
                    return null;
                }
                vHash = new byte[vFile[1]];
                System.Array.Copy(vFile, 2, vHash, 0, vHash.Length);
                iStart = 2 + vHash.Length;
            }

            byte[] vData = new byte[vFile.Length - iStart];
            System.Array.Copy(vFile, iStart, vData, 0, vData.Length);

            if (vHash != null)
            {
                HashType eHash = (bFlags & FLAG_MD5) != 0 ? HashType.MD5 : HashType.SHA_1;
                if (RenrenorAesEncryption.ToHex(vHash) != RenrenorAesEncryption.ToHex(ComputeHash(eHash, pFileConfig.Secret, vData)))
                {
                    return null;
                }
            }
            if ((bFlags & FLAG_ENCRYPTED) != 0 && !RenrenorAesEncryption.TryDecryptBytes(vData, pFileConfig.Secret, out vData))
            {
                return null;
            }
            if ((bFlags & FLAG_COMPRESSED) != 0)
            {
                vData = StringCompressionUtility.UnCompressBytes(vData);
            }
            return vData;
        }

        public bool SaveFile(RenrenorFileConfig pFileConfig, string sContent)
        {
            return SaveFile(pFileConfig, Encoding.UTF8.GetBytes(sContent ?? string.Empty));
        }

        public bool SaveFile(RenrenorFileConfig pFileConfig, byte[] vContent)
        {
            byte bFlags = 0;
            byte[] vData = vContent;
            if (pFileConfig.Compression != CompressionType.NONE)
            {
                vData = StringCompressionUtility.CompressBytes(vData);
                bFlags |= FLAG_COMPRESSED;
            }
            if (pFileConfig.Encrypted)
            {
                vData = RenrenorAesEncryption.EncryptBytes(vData, pFileConfig.Secret);
                bFlags |= FLAG_ENCRYPTED;
            }

            byte[] vHash = new byte[0];
            if (pFileConfig.Hash != HashType.NONE)
            {
                vHash = ComputeHash(pFileConfig.Hash, pFileConfig.Secret, vData);
                bFlags |= pFileConfig.Hash == HashType.MD5 ? FLAG_MD5 : FLAG_SHA_1;
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(pFileConfig.FullPath));
                using (FileStream pStream = File.Create(pFileConfig.FullPath))
                {
                    pStream.WriteByte(bFlags);
                    if (vHash.Length > 0)
                    {
                        pStream.WriteByte((byte)vHash.Length);
                        pStream.Write(vHash, 0, vHash.Length);
                    }
                    pStream.Write(vData, 0, vData.Length);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static byte[] ComputeHash(HashType eHash, string sSecret, byte[] vData)
        {
            byte[] vSecret = Encoding.UTF8.GetBytes(sSecret ?? string.Empty);
            byte[] vInput = new byte[vSecret.Length + vData.Length];
            System.Array.Copy(vSecret, vInput, vSecret.Length);
            System.Array.Copy(vData, 0, vInput, vSecret.Length, vData.Length);

            using (HashAlgorithm pHash = eHash == HashType.MD5 ? (HashAlgorithm)MD5.Create() : SHA1.Create())
            {
                return pHash.ComputeHash(vInput);
            }
        }
    }
}
