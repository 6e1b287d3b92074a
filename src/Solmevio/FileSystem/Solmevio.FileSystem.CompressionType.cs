/*
 * Compression choice; NONE is 0, so an unset value means no compression.
 */
namespace Solmevio.FileSystem
{
    public enum CompressionType
    {
        NONE,
        GZIP
    }
}
