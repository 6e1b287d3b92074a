/*
 * Stream direction; Decompress is 0, so an unset value means decompress.
 */
namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress,
        Compress
    }
}
