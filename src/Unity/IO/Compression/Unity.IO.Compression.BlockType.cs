/*
 * Internal block kinds, numbered 0 to 2 in declared order.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed,
        Static,
        Dynamic
    }
}
