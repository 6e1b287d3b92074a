/*
 * Encrypts text to base64 and back with a key taken from a password, and makes password-framed MD5
 * hex digests. The one-argument forms use the stored password; the two-argument forms take any
 * other. Each call builds its own Aes through CreateAes, so no cipher state is kept between calls.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Solmevio.Crypto
{
    /// <summary>
    /// AES encryption keyed by a password (the key is the SHA-256 of the password). Cipher text is
    /// the random IV followed by the encrypted data; the string forms carry it as base64.
    /// </summary>
    public class RenrenorAesEncryption : IEncryption
    {
        protected string m_sPassword = string.Empty;

        public RenrenorAesEncryption(string sPassword)
        {
            SetPassword(sPassword);
        }

        public void SetPassword(string sPassword)
        {
            // A null password is stored as empty text, so the one-argument forms never hand null
            // to CreateAes.
            m_sPassword = sPassword ?? string.Empty;
        }

        public string Encrypt(string plainText)
        {
            return Encrypt(plainText, m_sPassword);
        }

        public string Encrypt(string plainText, string password)
        {
            // Each call draws a new IV, so the same text gives a different result each time. "abc"
            // becomes 16 IV bytes plus one padded 16-byte block: 32 bytes, or 44 base64
            // characters.
            return Convert.ToBase64String(EncryptBytes(Encoding.UTF8.GetBytes(plainText), password));
        }

        public bool TryDecrypt(string cipherText, out string plainText)
        {
            return TryDecrypt(cipherText, m_sPassword, out plainText);
        }

        public bool TryDecrypt(string cipherText, string password, out string plainText)
        {
            plainText = null;
            byte[] vPlain;
            try
            {
                // Text that is not base64 throws FormatException, which is reported here as false.
                // A failed decryption is also false, and plainText stays null.
                if (!TryDecryptBytes(Convert.FromBase64String(cipherText), password, out vPlain))
                {
                    return false;
                }
            }
            catch (FormatException)
            {
                return false;
            }
            plainText = Encoding.UTF8.GetString(vPlain);
            return true;
        }

        public string ToMD5(string sText)
        {
            return ToMD5(sText, m_sPassword);
        }

        /// <summary>
        /// Lower-case hex MD5 of the text framed by the password.
        /// </summary>
        public string ToMD5(string sText, string password)
        {
            using (MD5 pMd5 = MD5.Create())
            {
                // MD5 gives 16 bytes, so the result is 32 hex characters.
                return ToHex(pMd5.ComputeHash(Encoding.UTF8.GetBytes(password + sText + password)));
            }
        }

        internal static string ToHex(byte[] vBytes)
        {
            StringBuilder pBuilder = new StringBuilder(vBytes.Length * 2);
            for (int i = 0; i < vBytes.Length; i++)
            {
                pBuilder.Append(vBytes[i].ToString("x2"));
            }
            return pBuilder.ToString();
        }

        internal static byte[] EncryptBytes(byte[] vPlain, string sPassword)
        {
            using (Aes pAes = CreateAes(sPassword))
            {
                pAes.GenerateIV();
                using (MemoryStream pStream = new MemoryStream())
                {
                    // The IV goes first, unencrypted, and TryDecryptBytes reads it back from
                    // there.
                    pStream.Write(pAes.IV, 0, pAes.IV.Length);
                    using (CryptoStream pCrypto = new CryptoStream(pStream, pAes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        // Disposing the CryptoStream writes the padded final block, which must
                        // happen before ToArray. ToArray still works after the stream is closed.
                        pCrypto.Write(vPlain, 0, vPlain.Length);
                    }
                    return pStream.ToArray();
                }
            }
        }

        /// <summary>
        /// False when the data is too short or does not decrypt with this password.
        /// </summary>
        internal static bool TryDecryptBytes(byte[] vCipher, string sPassword, out byte[] vPlain)
        {
            vPlain = null;
            using (Aes pAes = CreateAes(sPassword))
            {
                int iIvLength = pAes.BlockSize / 8;
                // With a 128-bit block the IV is 16 bytes, and at least one 16-byte cipher block
                // must follow, so input under 32 bytes is refused before decrypting.
                if (vCipher == null || vCipher.Length < iIvLength * 2)
                {
                    return false;
                }
                byte[] vIv = new byte[iIvLength];
                Array.Copy(vCipher, vIv, iIvLength);
                pAes.IV = vIv;
                try
                {
                    using (ICryptoTransform pDecryptor = pAes.CreateDecryptor())
                    {
                        vPlain = pDecryptor.TransformFinalBlock(vCipher, iIvLength, vCipher.Length - iIvLength);
                    }
                    return true;
                }
                catch (CryptographicException)
                {
                    // Padding that does not check out, as from a wrong password or damaged data,
                    // ends here as false.
                    return false;
                }
            }
        }

        private static Aes CreateAes(string sPassword)
        {
            Aes pAes = Aes.Create();
            using (SHA256 pSha = SHA256.Create())
            {
                // The 32-byte SHA-256 hash sets a 256-bit AES key; the IV is set by the caller.
                pAes.Key = pSha.ComputeHash(Encoding.UTF8.GetBytes(sPassword ?? string.Empty));
            }
            return pAes;
        }
    }
}
