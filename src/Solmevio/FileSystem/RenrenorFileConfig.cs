namespace Solmevio.FileSystem
{
    /// <summary>
    /// One file of the file system: where it is and how it is written. Loading reads the way a
    /// file was written from the file itself.
    /// </summary>
    public class RenrenorFileConfig
    {
        public string FullPath { get; private set; }
        public string Secret { get; private set; }
        public bool Encrypted { get; private set; }
        public CompressionType Compression { get; private set; }
        public HashType Hash { get; private set; }

        /// <summary>
        /// Compression and hash apply only when asked for (bCompress, bHash) and named by the
        /// system config.
        /// </summary>
        public RenrenorFileConfig(RenrenorFileSystemConfig pSystem, string sFullPath, bool bCompress, bool bHash)
        {
            FullPath = sFullPath;
            Secret = pSystem.Secret;
            Encrypted = pSystem.Encrypted;
            Compression = bCompress ? pSystem.Compression : CompressionType.NONE;
            Hash = bHash ? pSystem.Hash : HashType.NONE;
        }
    }
}
