using System.IO;
using System.Text;
using Solmevio.Crypto;
using UnityEngine;

namespace Solmevio.Utils
{
    /// <summary>
    /// Reads and writes files in Application.persistentDataPath. Files are stored encrypted unless
    /// the call asks for plain data or USE_CRYPTED_FILES is turned off; each save counts a new
    /// version of the file.
    /// </summary>
    public static class FileUtility
    {
        public static bool USE_CRYPTED_FILES = true;

        private const string CRYPT_PASSWORD = "Solmevio.FileUtility";
        private const string VERSION_PREF_PREFIX = "FileUtility.Version.";

        private static string GetFullPath(string sFileName)
        {
            return Path.Combine(Application.persistentDataPath, sFileName);
        }

        /// <summary>
        /// The text of the file, or null when it does not exist or does not decrypt.
        /// </summary>
        public static string LoadFile(string sFileName, bool bCrypted = true)
        {
            string sPath = GetFullPath(sFileName);
            if (!File.Exists(sPath))
            {
                return null;
            }

            byte[] vData = File.ReadAllBytes(sPath);
            if (bCrypted && USE_CRYPTED_FILES)
            {
                if (!RenrenorAesEncryption.TryDecryptBytes(vData, CRYPT_PASSWORD, out vData))
                {
                    return null;
                }
            }
            return Encoding.UTF8.GetString(vData);
        }

        public static void SaveFile(string sFileName, string sData, bool bCrypted = true)
        {
            SaveFile(sFileName, Encoding.UTF8.GetBytes(sData), bCrypted);
        }

        public static void SaveFile(string sFileName, byte[] vData, bool bCrypted = true)
        {
            if (bCrypted && USE_CRYPTED_FILES)
            {
                vData = RenrenorAesEncryption.EncryptBytes(vData, CRYPT_PASSWORD);
            }

            string sPath = GetFullPath(sFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllBytes(sPath, vData);

            PlayerPrefs.SetInt(VERSION_PREF_PREFIX + sFileName, GetFileVersion(sFileName) + 1);
        }

        /// <summary>
        /// How many times the file was saved; 0 for a file never saved.
        /// </summary>
        public static int GetFileVersion(string sFileName)
        {
            return PlayerPrefs.GetInt(VERSION_PREF_PREFIX + sFileName, 0);
        }
    }
}
