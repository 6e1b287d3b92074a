/// <summary>
/// Same members as Solmevio.Crypto.IEncryption but a distinct type; the two do not convert into each
/// other.
/// </summary>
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
