using Solmevio.Analytics;
using Solmevio.Social;
using UnityEngine;

/// <summary>
/// The framework's services in one place: Facebook, analytics and the store manager of the scene.
/// </summary>
public static class RenrenorDirect
{
    private static RenrenorFacebook m_pFacebook;
    private static IRenrenorAnalyticsManager m_pAnalyticsManager;
    private static Solmevio.Store.RenrenorStoreManager m_pStore;

    public static RenrenorFacebook Facebook
    {
        get
        {
            if (m_pFacebook == null)
            {
                m_pFacebook = new RenrenorFacebook();
            }
            return m_pFacebook;
        }
    }

    public static IRenrenorAnalyticsManager AnalyticsManager
    {
        get
        {
            if (m_pAnalyticsManager == null)
            {
                m_pAnalyticsManager = new RenrenorAnalyticsManager();
            }
            return m_pAnalyticsManager;
        }
    }

    /// <summary>
    /// The store manager found in the scene, or null when there is none.
    /// </summary>
    public static Solmevio.Store.RenrenorStoreManager Store
    {
        get
        {
            if (m_pStore == null)
            {
                m_pStore = Object.FindObjectOfType<Solmevio.Store.RenrenorStoreManager>();
            }
            return m_pStore;
        }
    }
}
