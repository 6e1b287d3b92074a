/*
 * Password-based string encryption and MD5 hashing. TryDecrypt reports failure by returning false
 * and must still assign plainText, as out parameters require.
 */
namespace Solmevio.Crypto
{
    public interface IEncryption
    {
        void SetPassword(string sPassword);

        string Encrypt(string plainText, string password);

        string Encrypt(string plainText);

        bool TryDecrypt(string cipherText, string password, out string plainText);

        bool TryDecrypt(string cipherText, out string plainText);

        string ToMD5(string sText);

        string ToMD5(string sText, string password);
    }
}
