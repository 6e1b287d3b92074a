/*
 * Hash choice; NONE is 2, so an unset value means MD5.
 */
namespace Solmevio.FileSystem
{
    public enum HashType
    {
        MD5,
        SHA_1,
        NONE
    }
}
