using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Solmevio.Web
{
    /// <summary>
    /// Downloaded objects saved on the device, one file per url under Downloads/ in the
    /// persistent data folder, named by the url's hash.
    /// </summary>
    public class RenrenorDownloadedObjHelper
    {
        private const string FOLDER = "Downloads";

        public void DeleteSaved(string sUrl)
        {
            string sPath = GetSavePath(sUrl);
            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }
        }

        protected string GetSavePath(string sUrl)
        {
            StringBuilder pName = new StringBuilder();
            using (SHA1 pHash = SHA1.Create())
            {
                byte[] vHash = pHash.ComputeHash(Encoding.UTF8.GetBytes(sUrl ?? string.Empty));
                for (int i = 0; i < vHash.Length; i++)
                {
                    pName.Append(vHash[i].ToString("x2"));
                }
            }
            return Path.Combine(Path.Combine(Application.persistentDataPath, FOLDER), pName.ToString());
        }
    }
}
