using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Solmevio
{
    /// <summary>
    /// Reads values from the XML definition files (GameDefs, PlayerDefs): each key is an element
    /// under the root, its text the value, and keys may be grouped in node elements:
    ///   &lt;GameDefs&gt;&lt;NumBooks&gt;3&lt;/NumBooks&gt;&lt;Pvp&gt;&lt;MaxPowerups&gt;2&lt;/MaxPowerups&gt;&lt;/Pvp&gt;&lt;/GameDefs&gt;
    /// Files come from the fetcher the game sets (SetFileFetcher); parsed files are cached until
    /// ClearCache.
    /// </summary>
    public static class RenrenorConfigReaderUtility
    {
        private static IConfigFileFetcher m_pFetcher;
        private static readonly Dictionary<string, XmlElement> m_dCache = new Dictionary<string, XmlElement>();

        /// <summary>
        /// Sets where definition files are read from, and drops what was read before.
        /// </summary>
        public static void SetFileFetcher(IConfigFileFetcher pFetcher)
        {
            m_pFetcher = pFetcher;
            ClearCache();
        }

        public static void ClearCache()
        {
            m_dCache.Clear();
        }

        /// <summary>
        /// The text of the key in the file, or null when the file or the key is missing.
        /// </summary>
        public static string GetDefsValue(string sDefs, string sKey)
        {
            return GetChildText(GetRoot(sDefs), sKey);
        }

        /// <summary>
        /// The text of the key inside the node element of the file, or null.
        /// </summary>
        public static string GetDefsValueInNode(string sDefs, string sNode, string sKey)
        {
            XmlElement pRoot = GetRoot(sDefs);
            XmlElement pNode = pRoot != null ? pRoot[sNode] : null;
            return GetChildText(pNode, sKey);
        }

        private static string GetChildText(XmlElement pParent, string sKey)
        {
            if (pParent == null || sKey == null)
            {
                return null;
            }
            XmlElement pElement = pParent[sKey];
            return pElement != null ? pElement.InnerText : null;
        }

        private static XmlElement GetRoot(string sDefs)
        {
            XmlElement pRoot;
            if (m_dCache.TryGetValue(sDefs, out pRoot))
            {
                return pRoot;
            }

            string sContent = m_pFetcher != null ? m_pFetcher.GetFile(sDefs) : null;
            if (!string.IsNullOrEmpty(sContent))
            {
                XmlDocument pDocument = new XmlDocument();
                pDocument.XmlResolver = null;
                try
                {
                    pDocument.LoadXml(sContent);
                    pRoot = pDocument.DocumentElement;
                }
                catch (XmlException pException)
                {
                    Debug.LogError("[RenrenorConfigReaderUtility] " + sDefs + " is not valid XML: " + pException.Message);
                }
            }

            // A missing or broken file is cached as well, so it is not read again on every lookup.
            m_dCache[sDefs] = pRoot;
            return pRoot;
        }
    }
}
