namespace Solmevio.FileSystem
{
    /// <summary>
    /// How RenrenorFileSystem stores its files: encrypted with the secret or not, the compression
    /// and the hash (an integrity check keyed by the secret), under a folder of
    /// Application.persistentDataPath.
    /// </summary>
    public class RenrenorFileSystemConfig
    {
        public bool Encrypted { get; private set; }
        public string Secret { get; private set; }
        public CompressionType Compression { get; private set; }
        public HashType Hash { get; private set; }
        public string RootFolder { get; private set; }

        public RenrenorFileSystemConfig(bool bEncrypted, string sSecret, CompressionType eCompression, HashType eHash, string sRootFolder)
        {
            Encrypted = bEncrypted;
            Secret = sSecret ?? string.Empty;
            Compression = eCompression;
            Hash = eHash;
            RootFolder = sRootFolder ?? string.Empty;
        }
    }
}
