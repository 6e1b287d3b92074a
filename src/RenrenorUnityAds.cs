using UnityEngine;
using UnityEngine.Advertisements;
using System;

using Solmevio.AdSystem.Config;
using Solmevio.AdSystem;

/// <summary>
/// UnityAds advertisement plugin.
/// </summary>
public class RenrenorUnityAds : MonoBehaviour, IRenrenorAdvertisement
{
    #region VARIABLES

    private const string DEBUG_TITLE        = "[RenrenorUnityAds]: ";
    private const string ZONE_ID_KEY        = "UnityAdsNetwork";

    private AdNetworkConfig  m_pAdNetworkConfig;

    #endregion

    #region UNITY ADS

    /// <summary>
    /// Starts Unity Ads.
    /// </summary>
    /// <param name="pConfiguration">Ad system configuration including this ad network zone ids.</param>
    public void InitializeAd(AdSystemConfig pConfiguration)
    {
        AdNetworkConfig pAdNetworkConfig;
        // Initialization is skipped when there is no "UnityAdsNetwork" entry or the platform is
        // not supported. In that case m_pAdNetworkConfig may stay null, and AreAdsAvailable and
        // ShowAd then report no ads.
        if (pConfiguration != null && pConfiguration.AdNetworks.TryGetValue (ZONE_ID_KEY, out pAdNetworkConfig))
        {
            m_pAdNetworkConfig      = pAdNetworkConfig;
            if (Advertisement.isSupported)
            {
                string sGameId = m_pAdNetworkConfig.GetConfigValue("AndroidGameId");
                Advertisement.Initialize (sGameId);
            }
        }
    }

    /// <summary>
    /// Checks if Unity Ads is initialized.
    /// </summary>
    public bool IsAdInitialized()
    {
        return (Advertisement.isInitialized);
    }

    /// <summary>
    /// Checks if Unity Ad is playing.
    /// </summary>
    public bool IsPlayingAd()
    {
        return Advertisement.isShowing;
    }

    /// <summary>
    /// Unity Ads does not have preload.
    /// </summary>
    public bool IsPreloadingAd()
    {
        return false;
    }

    /// <summary>
    /// Checks if ad is available.
    /// </summary>
    public bool AreAdsAvailable(AdEvent pAdEvent)
    {
        string sZoneName = String.Empty;
        // The event's zone name is mapped to this network's placement id. An event with no mapped
        // zone is never available.
        if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue (pAdEvent.ZoneName, out sZoneName))
            return Advertisement.IsReady(sZoneName);
        return false;
    }

    /// <summary>
    /// Shows an ad where the zone name is provided in the configuration. If ad is not available, then it callsback with AdFinished status UNAVAILABLE.
    /// </summary>
    public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> OnAdFinished)
    {
        string sZoneName = String.Empty;
        // When the ad is not ready, OnAdFinished is called with UNAVAILABLE, as the summary says.
        if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue (pAdEvent.ZoneName, out sZoneName) && Advertisement.IsReady(sZoneName))
        {
            ShowOptions pOptions = new ShowOptions();
            pOptions.resultCallback = delegate(ShowResult eResult)
            {
                // Translates UnityAds results to RenrenorAdsSystem results //
                switch (eResult)
                {
                    case ShowResult.Failed:
                        if (OnAdFinished != null)
                            OnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
                        break;
                    case ShowResult.Skipped:
                        if (OnAdFinished != null)
                            OnAdFinished (RenrenorAdSystem.AdResult.ABORTED);
                        break;
                    // Finished and any other result count as FINISHED.
                    default:
                        if (OnAdFinished != null)
                            OnAdFinished (RenrenorAdSystem.AdResult.FINISHED);
                        break;
                }
            };

            Advertisement.Show (sZoneName, pOptions);
        }
        else if (OnAdFinished != null)
        {
            OnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
        }
    }

    /// <summary>
    /// Unity Ads does not have preload but checks for availability.
    /// </summary>
    public void PreloadAd(AdEvent pAdEvent, Action<bool,String> dOnAvailabilityResponse)
    {
        // Answered synchronously using the current readiness, because nothing is loaded here.
        if (AreAdsAvailable (pAdEvent))
        {
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse (true, String.Empty);
        }
        else
        {
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse (false, "Not available");
        }
    }

    /// <summary>
    /// Gets network's priority as defined in the configuration.
    /// </summary>
    public int Priority
    {
        get
        {
            if (m_pAdNetworkConfig != null)
                return m_pAdNetworkConfig.Priority;
            return Int32.MaxValue;
        }
    }
    #endregion
}
