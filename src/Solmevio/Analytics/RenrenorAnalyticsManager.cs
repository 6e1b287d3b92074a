/*
 * Fans each call out to the registered analytics systems. The Register methods return at once
 * while Enabled is false. Otherwise they log when DebugEnabled is set and pass their arguments
 * unchanged to each system that GetReadySystems picks at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.Analytics
{
    /// <summary>
    /// Sends each event and purchase to every analytics system added, while enabled. A system
    /// gets events only once it reports itself initialized and enabled.
    /// </summary>
    public class RenrenorAnalyticsManager : IRenrenorAnalyticsManager
    {
        /// <summary>
        /// Kept in the order the systems were added, with no null or repeated entries (see
        /// AddAnalyticSystem).
        /// </summary>
        private List<IRenrenorAnalyticImplementation> m_lSystems = new List<IRenrenorAnalyticImplementation>();

        public bool DebugEnabled { get; set; }

        public bool Enabled { get; set; }

        public RenrenorAnalyticsManager()
        {
            // A new manager reports straight away; set Enabled to false to drop events and
            // purchases.
            Enabled = true;
        }

        public void AddAnalyticSystem(IRenrenorAnalyticImplementation pImplem)
        {
            if (pImplem != null && !m_lSystems.Contains(pImplem))
            {
                m_lSystems.Add(pImplem);
            }
        }

        public void RegisterEvent(RenrenorAnalyticsEventType eType, params object[] vParams)
        {
            if (!Enabled)
            {
                return;
            }
            // The joined text is built even when DebugEnabled is false. For parameters ("level",
            // 3) the line ends in ": level:3".
            Log("RegisterEvent " + eType + ": " + string.Join(":", vParams));
            foreach (IRenrenorAnalyticImplementation pSystem in GetReadySystems())
            {
                pSystem.RegisterEvent(eType, vParams);
            }
        }

        public void RegisterEvent(params object[] vParams)
        {
            if (!Enabled)
            {
                return;
            }
            Log("RegisterEvent: " + string.Join(":", vParams));
            foreach (IRenrenorAnalyticImplementation pSystem in GetReadySystems())
            {
                pSystem.RegisterEvent(vParams);
            }
        }

        public void RegisterPurchase(string sCurrency, int iAmount, string sItemType, string sItemId, string sCartType, string sReceipt, string sSignature, string sDeveloperPayload, string sPurchaseError)
        {
            if (!Enabled)
            {
                return;
            }
            // The log line leaves out the receipt, signature, payload and error, but all of them
            // still go to each ready system.
            Log("RegisterPurchase " + sItemType + ":" + sItemId + " " + iAmount + " " + sCurrency);
            foreach (IRenrenorAnalyticImplementation pSystem in GetReadySystems())
            {
                pSystem.RegisterPurchase(sCurrency, iAmount, sItemType, sItemId, sCartType, sReceipt, sSignature, sDeveloperPayload, sPurchaseError);
            }
        }

        private List<IRenrenorAnalyticImplementation> GetReadySystems()
        {
            // Readiness is checked on every call, so a system that finishes initializing later
            // gets events from then on. FindAll returns a new list, so the loops never walk
            // m_lSystems itself.
            return m_lSystems.FindAll(s => s.IsInitialized() && s.IsEnabled());
        }

        private void Log(string sMessage)
        {
            if (DebugEnabled)
            {
                Debug.Log("[RenrenorAnalyticsManager] " + sMessage);
            }
        }
    }
}
