using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Solmevio.AdSystem.Config
{
    public class AdNetworkConfig
    {
        private XElement m_pRootNode;

        #region CONSTRUCTORS

        /// <summary>
        /// Ad network's configuration that gets loaded from Xml.
        /// </summary>
        /// <param name="iPriority">Network's priority.</param>
        /// <param name="pRootNode">Xml node to be loaded.</param>
        public AdNetworkConfig(int iPriority, XElement pRootNode = null)
        {
            Zones           = new Dictionary<string, string>();
            m_pRootNode     = pRootNode;
            // Negative priorities are clamped to 0, which is the highest priority.
            Priority        = Mathf.Max(0, iPriority);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Network's zone names and ids.
        /// </summary>
        public Dictionary<string, string> Zones { get; private set; }

        /// <summary>
        /// Network's ad priority, 0 is the highest.
        /// </summary>
        public int Priority { get; private set; }

        #endregion

        #region UTILS

        /// <summary>
        /// Adds a zone if it's not already present.
        /// </summary>
        /// <param name="sZoneName">Zone name.</param>
        /// <param name="sZoneId">Zone id the network uses.</param>
        public void AddZone(string sZoneName, string sZoneId)
        {
            // When a zone name appears twice, the first id is kept and later ones are ignored.
            if (!Zones.ContainsKey (sZoneName))
                Zones.Add(sZoneName, sZoneId);
        }

        /// <summary>
        /// Removes a zone if it's present.
        /// </summary>
        /// <param name="sZoneName">Zone name.</param>
        public void RemoveZone(string sZoneName)
        {
            if (Zones.ContainsKey (sZoneName))
                Zones.Remove (sZoneName);
        }

        /// <summary>
        /// Gets value from  Xml data.
        /// </summary>
        public string GetConfigValue(string sKey)
        {
            // A missing root or missing element gives an empty string, not null, so callers such
            // as SDK initialization get an empty id.
            if (m_pRootNode != null)
            {
                XElement pElement = m_pRootNode.Element(sKey);
                if (pElement != null)
                    return pElement.Value;
            }
            return string.Empty;
        }

        #endregion
    }
}
