/*
 * Turns an object into bytes and bytes back into an object.
 */
namespace Solmevio.Web
{
    public interface ISerializableWWW
    {
        byte[] ToBytes(object pTarget);

        object ParseBytes(byte[] vBytes);
    }
}
