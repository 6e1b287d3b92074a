/*
 * Turns a name and extension into a per-file RenrenorFileConfig and hands it to a local
 * file-system implementation rooted at the config's folder under Application.persistentDataPath.
 * Initialize must run first: it stores the config and builds the implementation, and every save or
 * load goes through GetImplementation, which throws until then.
 */
using System.IO;
using UnityEngine;

namespace Solmevio.FileSystem
{
    /// <summary>
    /// Scene component that stores the framework's files (receipts and the like) as the
    /// RenrenorFileSystemConfig given to Initialize says. Files are named by name and extension
    /// under the config's root folder.
    /// </summary>
    public class RenrenorFileSystem : MonoBehaviour
    {
        protected RenrenorFileSystemConfig m_pConfig;
        protected IRenrenorFileSystemImplementation m_pImplementation;

        public void Initialize(RenrenorFileSystemConfig pConfig)
        {
            m_pConfig = pConfig;
            // Needs m_pConfig set on the line before, since GetFilePath reads its RootFolder; an
            // empty file name makes this the root folder itself.
            m_pImplementation = new RenrenorLocalFileSystem(GetFilePath(string.Empty));
            m_pImplementation.Initialize();
        }

        public bool SaveFile(string sName, string sExtension, string sContent, bool bCompress, bool bHash)
        {
            // GetImplementation runs before GetFileConfig, so an uninitialized call throws
            // InvalidOperationException rather than failing on the null config.
            return GetImplementation().SaveFile(GetFileConfig(sName, sExtension, bCompress, bHash), sContent);
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing or fails its checks.
        /// </summary>
        public string LoadFileStringContent(string sName, string sExtension)
        {
            string sContent;
            if (!TryLoadFileStringContent(sName, sExtension, out sContent))
            {
                throw new FileNotFoundException("[RenrenorFileSystem] No valid file " + sName + "." + sExtension);
            }
            return sContent;
        }

        public bool TryLoadFileStringContent(string sName, string sExtension, out string sContent)
        {
            // Loading always asks for compression and hash, so the file config carries whatever
            // the system config names.
            sContent = GetImplementation().LoadFileStringContent(GetFileConfig(sName, sExtension, true, true));
            return sContent != null;
        }

        protected IRenrenorFileSystemImplementation GetImplementation()
        {
            if (m_pImplementation == null)
            {
                throw new System.InvalidOperationException("[RenrenorFileSystem] Initialize was not called.");
            }
            return m_pImplementation;
        }

        protected RenrenorFileConfig GetFileConfig(string sName, string sExtension, bool bCompress, bool bHash)
        {
            // Name "receipt", extension "json" and root "Saves" give
            // persistentDataPath/Saves/receipt.json.
            return new RenrenorFileConfig(m_pConfig, GetFilePath(sName + "." + sExtension), bCompress, bHash);
        }

        protected string GetFilePath(string sFileName)
        {
            return Path.Combine(Path.Combine(Application.persistentDataPath, m_pConfig.RootFolder), sFileName);
        }
    }
}
