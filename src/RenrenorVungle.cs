/*
 * Implements IRenrenorAdvertisement without any ad source. AreAdsAvailable returns false, so
 * PreloadAd answers false and ShowAd reports UNAVAILABLE immediately. IsAdInitialized follows the
 * component's active-and-enabled state instead of any initialization step.
 */
using UnityEngine;
using System;

using Solmevio.AdSystem.Config;
using Solmevio.AdSystem;

/// <summary>
/// Vungle advertisement plugin.
/// </summary>
public class RenrenorVungle : MonoBehaviour, IRenrenorAdvertisement
{
    #region VARIABLES
    
    private const string DEBUG_TITLE        = "[RenrenorVungle]: ";
    private const string ZONE_ID_KEY        = "VungleNetwork";
    
    private AdNetworkConfig                 m_pAdNetworkConfig;
    private AdSystemConfig                  m_pAdSystemConfig;
    private Action<RenrenorAdSystem.AdResult>    m_pOnAdFinished;
    private bool                            m_bInitialized;
    private bool                            m_bIsPlaying;
    
    #endregion

    #region IAdvertisement

    /// <summary>
    /// Only logs; it stores no configuration and sets no flags.
    /// </summary>
    public void InitializeAd(AdSystemConfig pConfiguration)
    {
        Debug.Log ("VUNGLE: InitializeAd.. ");
    }

    /// <summary>
    /// Checks if Vungle is initialized.
    /// </summary>
    public bool IsAdInitialized()
    {
        // True while the GameObject is active and this component is enabled, whether or not
        // InitializeAd ran.
        return isActiveAndEnabled;
    }

    public bool IsPlayingAd()
    {
        // Nothing in this class sets it to true.
        return m_bIsPlaying;
    }
    
    public bool IsPreloadingAd()
    {
        return false;
    }
    
    public bool AreAdsAvailable(AdEvent pAdEvent)
    {
        return false;
    }

    /// <summary>
    /// The callback is invoked synchronously with UNAVAILABLE for every event.
    /// </summary>
    public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> OnAdFinished)
    {   
        if (OnAdFinished != null)
            OnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
    }
    
    /// <summary>
    /// Vungle does not have preload but checks for availability.
    /// </summary>
    public void PreloadAd(AdEvent pAdEvent, Action<bool,String> dOnAvailabilityResponse)
    {
        Debug.Log ("VUNGLE: PreloadAd");
        // Because AreAdsAvailable returns false, the else branch is always taken.
        if (AreAdsAvailable (pAdEvent))
        {
            Debug.Log ("VUNGLE: PreloadingAd");
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse (true, String.Empty);
        }
        else
        {
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse (false, "Unity Ads does not support Preload.");
        }
    }

    /// <summary>
    /// Gets network's priority as defined in the configuration.
    /// </summary>
    public int Priority
    {
        get
        {
            // When no network configuration is stored, this falls back to Int32.MaxValue, the
            // lowest priority.
            if (m_pAdNetworkConfig != null)
                return m_pAdNetworkConfig.Priority;
            return Int32.MaxValue;
        }
    }
    #endregion
}
