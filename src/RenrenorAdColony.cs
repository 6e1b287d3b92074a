/*
 * Adapts the AdColony SDK to the IRenrenorAdvertisement interface. InitializeAd finds the
 * "AdColonyNetwork" entry in the ad configuration and configures the SDK with a version/store
 * string, the Android app id and every zone id. ShowAd maps an event's zone name to a zone id,
 * starts a rewarded (V4VC) or plain video, and keeps the caller's callback. The SDK handlers
 * installed in OnEnable report FINISHED or ABORTED to that callback and then clear it. The playing
 * flag stops a second ad from starting while one is running.
 */
using UnityEngine;
using Solmevio.AdSystem;
using Solmevio.AdSystem.Config;
using System;

public class RenrenorAdColony : MonoBehaviour, IRenrenorAdvertisement
{
    private const string DEBUG_TITLE = "[RenrenorAdColony]: ";
    private const string ZONE_ID_KEY = "AdColonyNetwork";

    /// <summary>
    /// True only after Configure was called, which needs at least one zone, a non-empty version
    /// string and a non-empty AndroidAppId.
    /// </summary>
    private bool m_bInitialized = false;

    private bool m_bIsPlayingAd = false;
    /// <summary>
    /// Callback for the ad now playing; it is set to null after each SDK report, so a later report
    /// finds no callback to run.
    /// </summary>
    private Action<RenrenorAdSystem.AdResult> m_pOnAdFinished = null;
    private AdNetworkConfig m_pAdNetworkConfig = null;

    protected virtual void OnEnable()
    {
        // Assigning replaces any handler already stored in this SDK field.
        AdColony.OnVideoFinished = (bAdFinished =>
        {
            m_bIsPlayingAd = false;

            if (m_pOnAdFinished != null)
            {
                if (bAdFinished)
                   m_pOnAdFinished(RenrenorAdSystem.AdResult.FINISHED);
                else
                   m_pOnAdFinished(RenrenorAdSystem.AdResult.ABORTED);
            }

            m_pOnAdFinished = null;
        });

        // The reward item name and amount are ignored; only the success flag becomes a result.
        AdColony.OnV4VCResult = ((bAdFinished, sItemName, iItemAmount) =>
        {
            m_bIsPlayingAd = false;

            if (m_pOnAdFinished != null)
            {
                if (bAdFinished)
                    m_pOnAdFinished(RenrenorAdSystem.AdResult.FINISHED);
                else
                    m_pOnAdFinished(RenrenorAdSystem.AdResult.ABORTED);
            }

            m_pOnAdFinished = null;
        });
    }
	
	public void InitializeAd(AdSystemConfig pConfiguration)
    {
        AdNetworkConfig _pNetworkConfig = null; 
        
        if (pConfiguration != null && pConfiguration.AdNetworks.TryGetValue(ZONE_ID_KEY, out _pNetworkConfig))
        {
            // Stored before the zone and app id checks, so AreAdsAvailable and Priority use it
            // even if configuration then fails.
            m_pAdNetworkConfig = _pNetworkConfig;

            if (m_pAdNetworkConfig.Zones != null && m_pAdNetworkConfig.Zones.Count > 0)
            {
                // The SDK receives the zone ids, which are the dictionary values; the event zone
                // names are the keys.
                string[] _zones = new string[m_pAdNetworkConfig.Zones.Count];
                m_pAdNetworkConfig.Zones.Values.CopyTo(_zones, 0);

                string _versionAndStore = GetAppVersion();
                string _androidAppId = m_pAdNetworkConfig.GetConfigValue("AndroidAppId");

                if (!string.IsNullOrEmpty(_versionAndStore) && !string.IsNullOrEmpty(_androidAppId))
                {
                    AdColony.Configure(_versionAndStore, _androidAppId, _zones);
                    m_bInitialized = true;
                }
                else
                {
                    Debug.LogWarning(DEBUG_TITLE + "Either AppVersion or AppId is null!");
                }
            }
            else
            {
                Debug.LogWarning(DEBUG_TITLE + "AdColony needs atleast one zone!");
            }
        }
        else
        {
            Debug.Log(DEBUG_TITLE + "AdSystemConfig is either null or AdColony is not configured in the xml!");
        }
    }

    public bool IsAdInitialized()
    {
        return m_bInitialized;
    }

    public bool IsPlayingAd()
    {
        return m_bIsPlayingAd;
    }

    public bool IsPreloadingAd()
    {
        return false;
    }

    public bool AreAdsAvailable(AdEvent pAdEvent)
    {
        bool _bAdAvailable = false;
        string _sZoneId = string.Empty;

        // A non-null Reward asks about rewarded ads, otherwise about plain video, for the same
        // zone id.
        if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out _sZoneId))
        {
            if (pAdEvent.Reward != null)
                _bAdAvailable = AdColony.IsV4VCAvailable(_sZoneId);
            else
                _bAdAvailable = AdColony.IsVideoAvailable(_sZoneId);
        }

        return _bAdAvailable;
    }

    public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> OnAdFinished)
    {
        // While an ad plays, a new request goes straight to UNAVAILABLE and the stored callback
        // stays unchanged.
        if (!m_bIsPlayingAd)
        {
            string _sZoneId = string.Empty;
            if (m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out _sZoneId))
            {
                if (pAdEvent.Reward != null && AdColony.IsV4VCAvailable(_sZoneId))
                {
                    m_bIsPlayingAd = true;
                    m_pOnAdFinished = OnAdFinished;
                    AdColony.ShowV4VC(false, _sZoneId);
                    return;
                }
                else if (AdColony.IsVideoAvailable(_sZoneId))
                {
                    m_bIsPlayingAd = true;
                    m_pOnAdFinished = OnAdFinished;
                    AdColony.ShowVideoAd(_sZoneId);
                    return;
                }
            }

            // Reached when the zone name is unknown or no ad is ready.
            m_bIsPlayingAd = false;
        }

        // UNAVAILABLE is reported at once, before ShowAd returns.
        if (OnAdFinished != null)
            OnAdFinished(RenrenorAdSystem.AdResult.UNAVAILABLE);
    }

    public void PreloadAd(Solmevio.AdSystem.Config.AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse)
    {
        // Nothing is loaded here; the answer comes from the SDK's current availability.
        if (AreAdsAvailable(pAdEvent))
        {
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse(true, string.Empty);
        }
        else
        {
            if (dOnAvailabilityResponse != null)
                dOnAvailabilityResponse(false, "Not available");
        }
    }

    public int Priority
    {
        get
        {
            if (m_pAdNetworkConfig != null)
                return m_pAdNetworkConfig.Priority;

            // With no network config, int.MaxValue is returned.
            return int.MaxValue;
        }
    }

    private string GetAppVersion()
    {
        string _sAppVersion = m_pAdNetworkConfig.GetConfigValue("AppVersion");
        string _sAppStore = "google";

        // With AppVersion "1.2" this gives "version:1.2,store:google"; the store is always
        // "google".
        string _sVersionAndStore = string.Format("{0}:{1},{2}:{3}", "version", _sAppVersion, "store", _sAppStore);
        return _sVersionAndStore;
    }
}
