/*
 * Compresses and restores strings; IsCompressed tests a string first.
 */
namespace Solmevio.Crypto
{
    public interface IStringCompressionUtility
    {
        bool IsCompressed(string sString);

        string Compress(string sString);

        string UnCompress(string sString);
    }
}
