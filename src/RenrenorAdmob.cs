/*
 * Connects an ad system to the Google Mobile Ads SDK for interstitial and banner ads. Both
 * initializers store one shared network config, taken from the AdSystemConfig entry under
 * ZONE_ID_KEY, whose Zones map an event's zone name to an ad unit ID. Interstitials go through
 * PreloadAd, then load events that answer a stored availability callback, then ShowAd; closing the
 * ad destroys it and reports FINISHED. Banners go through PreloadBanner, which replaces any old
 * view; the loaded event hides the view until ShowBanner reveals it, and HideBanner destroys it.
 */
using System;
using UnityEngine;
using Solmevio.AdSystem.Config;
using Solmevio.AdSystem;

public class RenrenorAdmob : MonoBehaviour, IRenrenorAdvertisement, IRenrenorBanner
{

    private const string DEBUG_TITLE = "[RenrenorAdmob]: ";
    private const string ZONE_ID_KEY = "AdmobNetwork";

    /// <summary>
    /// Shared by the interstitial and banner sides. Null means neither side is initialized. Every
    /// availability and preload check goes through its Zones lookup.
    /// </summary>
    private AdNetworkConfig m_pAdNetworkConfig;


    #region Interstitial Fields

    private GoogleMobileAds.Api.InterstitialAd m_pInterstitialAd;
    /// <summary>
    /// Held from PreloadAd until the load succeeds or fails, then cleared, so it fires at most once
    /// per preload.
    /// </summary>
    private Action<bool, string> m_dOnAvailabilityResponse;
    private Action<RenrenorAdSystem.AdResult> m_dOnAdFinished;
    private bool m_bIsPreloadingAd = false;
    private bool m_bIsPlayingAd = false;

    #endregion

    #region Banner Fields



    private GoogleMobileAds.Api.BannerView m_pBannerView;
    private Action<bool, string> m_dOnBannerAvailabilityResponse;
    private bool m_bIsPreloadingBanner = false;
    private bool m_bIsPlayingBanner = false;
    /// <summary>
    /// Set only by a load event while no banner is showing. Cleared when the banner is shown or
    /// fails to load, so one load is offered at most once.
    /// </summary>
    private bool m_bIsBannerLoaded = false;

    #endregion

    #region IRenrenorAdvertisement implementation

    /// <summary>
    /// Writes the shared config only while it is still null, so whichever of InitializeAd or
    /// InitializeBanner first finds a matching entry decides it. A null configuration or a missing
    /// key leaves it untouched.
    /// </summary>
    public void InitializeAd(AdSystemConfig pConfiguration)
    {
        AdNetworkConfig pNetConfig;
        if (!IsBannerInitialized() && pConfiguration != null &&
            pConfiguration.AdNetworks.TryGetValue(ZONE_ID_KEY, out pNetConfig))
        {
            m_pAdNetworkConfig = pNetConfig;
        }
    }

    public bool IsAdInitialized()
    {
        return m_pAdNetworkConfig != null;
    }

    public bool IsPlayingAd()
    {
        return m_bIsPlayingAd;
    }

    public bool IsPreloadingAd()
    {
        return m_bIsPreloadingAd;
    }

    public bool AreAdsAvailable(AdEvent pAdEvent)
    {
        string pZoneId = string.Empty;
        // The zone lookup only confirms that the event's zone is configured. Rewarded events
        // (non-null Reward) are never served as interstitials.
        if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out pZoneId)
            && pAdEvent.Reward == null
            && m_pInterstitialAd != null)
        {
            return m_pInterstitialAd.IsLoaded();
        }
        return false;
    }

    public void PreloadAd(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse)
    {
        string pZoneId = string.Empty;
        // Zones is read without a null check, so InitializeAd or InitializeBanner must have set
        // the config first.
        if (m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out pZoneId))
        {
            m_bIsPreloadingAd = true;
            // A later PreloadAd overwrites this callback, so only the latest caller hears the load
            // result.
            m_dOnAvailabilityResponse = dOnAvailabilityResponse;

            // Each preload builds a fresh interstitial for the zone's ad unit ID. Handlers are
            // attached before LoadAd, so the load result reaches them.
            m_pInterstitialAd = new GoogleMobileAds.Api.InterstitialAd(pZoneId);

            // Called when the ad is closed.
            m_pInterstitialAd.OnAdClosed += OnInterstitialAdClosed;
            // Called when an ad request failed to load.
            m_pInterstitialAd.OnAdFailedToLoad += OnInterstitialAdFailedToLoad;
            // Called when an ad request has successfully loaded.
            m_pInterstitialAd.OnAdLoaded += OnInterstitialAdLoaded;

            // Create an empty ad request.
            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            m_pInterstitialAd.LoadAd(request);
        }
        else
        {
            if (dOnAvailabilityResponse != null)
            {
                dOnAvailabilityResponse(false, "Zone [" + pAdEvent.ZoneName + "] not found!");
            }
        }
    }

    public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> dOnAdFinished)
    {
        // Without a loaded ad, the caller gets UNAVAILABLE at once and the playing flag stays
        // false.
        if (m_pInterstitialAd != null && m_pInterstitialAd.IsLoaded())
        {
            m_bIsPlayingAd = true;
            m_dOnAdFinished = dOnAdFinished;
            m_pInterstitialAd.Show();
        }
        else
        {
            if (dOnAdFinished != null)
            {
                dOnAdFinished(RenrenorAdSystem.AdResult.UNAVAILABLE);
            }
        }
    }

    public int Priority
    {
        get
        {
            if (m_pAdNetworkConfig != null)
                return m_pAdNetworkConfig.Priority;
            // An unconfigured network reports int.MaxValue, the largest possible int, instead of a
            // configured priority.
            return int.MaxValue;
        }
    }

    // Callback for Admob to fetch an ad
    private void OnInterstitialAdLoaded(object sender, EventArgs e)
    {
        // Preloading ends here, and the callback is given the SDK's IsLoaded answer with an empty
        // message.
        m_bIsPreloadingAd = false;

        if (m_dOnAvailabilityResponse != null)
        {
            m_dOnAvailabilityResponse(m_pInterstitialAd.IsLoaded(), string.Empty);
            m_dOnAvailabilityResponse = null;
        }
    }

    // Callback for Admob to fetch an ad
    private void OnInterstitialAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
    {
        m_bIsPreloadingAd = false;
        // Handlers are detached before Destroy, so the failed instance raises nothing further into
        // this object. A new PreloadAd is needed before the next attempt.
        if (m_pInterstitialAd != null)
        {
            m_pInterstitialAd.OnAdClosed -= OnInterstitialAdClosed;
            m_pInterstitialAd.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
            m_pInterstitialAd.OnAdLoaded -= OnInterstitialAdLoaded;
            m_pInterstitialAd.Destroy();
        }

        if (m_dOnAvailabilityResponse != null)
        {
            m_dOnAvailabilityResponse(m_pInterstitialAd.IsLoaded(), e.Message);
            m_dOnAvailabilityResponse = null;
        }
    }

    private void OnInterstitialAdClosed(object sender, EventArgs e)
    {
        m_bIsPlayingAd = false;
        // A shown interstitial is single-use. It is torn down on close, and a new PreloadAd is
        // needed before the next ShowAd.
        if (m_pInterstitialAd != null)
        {
            m_pInterstitialAd.OnAdClosed -= OnInterstitialAdClosed;
            m_pInterstitialAd.OnAdFailedToLoad -= OnInterstitialAdFailedToLoad;
            m_pInterstitialAd.OnAdLoaded -= OnInterstitialAdLoaded;
            m_pInterstitialAd.Destroy();
        }

        if (m_dOnAdFinished != null)
        {
            m_dOnAdFinished(RenrenorAdSystem.AdResult.FINISHED);
            m_dOnAdFinished = null;
        }
    }

    #endregion

    #region IRenrenorBanner implementation

    /// <summary>
    /// Mirrors InitializeAd: the shared config is set only if no earlier call set it.
    /// </summary>
    public void InitializeBanner(AdSystemConfig pConfiguration)
    {
        AdNetworkConfig pNetConfig;
        if (m_pAdNetworkConfig == null && pConfiguration != null &&
            pConfiguration.AdNetworks.TryGetValue(ZONE_ID_KEY, out pNetConfig))
        {
            m_pAdNetworkConfig = pNetConfig;
        }
    }

    public bool IsBannerInitialized()
    {
        return m_pAdNetworkConfig != null;
    }

    public bool IsPlayingBanner()
    {
        return m_bIsPlayingBanner;
    }

    public bool IsPreloadingBanner()
    {
        return m_bIsPreloadingBanner;
    }
    /// <summary>
    /// Same zone and Reward rules as AreAdsAvailable. Readiness comes from m_bIsBannerLoaded, which
    /// OnBannerLoaded sets, instead of from the SDK.
    /// </summary>
    public bool AreBannersAvailable(AdEvent pAdEvent)
    {
        string pZoneId = string.Empty;
        if (m_pAdNetworkConfig != null && m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out pZoneId)
            && pAdEvent.Reward == null
            && m_pBannerView != null)
        {
            return m_bIsBannerLoaded;
        }
        return false;
    }

    public void ShowBanner(AdEvent pAdEvent, Action<bool> dOnBannerShown)
    {
        if (m_pBannerView != null)
        {
            // Clearing the loaded flag makes AreBannersAvailable false while the banner shows. The
            // playing flag makes OnBannerLoaded ignore refreshes of this view. The callback
            // reports true right after Show, without waiting for any SDK event.
            m_bIsBannerLoaded = false;
            m_bIsPlayingBanner = true;
            m_pBannerView.Show();
            if (dOnBannerShown != null)
            {
                dOnBannerShown(true);
            }
        }
        else
        {
            if (dOnBannerShown != null)
            {
                dOnBannerShown(false);
            }
        }
    }

    public void HideBanner()
    {
        // Detaches the handlers and destroys the view, so a hidden banner cannot come back without
        // a new PreloadBanner.
        if (m_pBannerView != null)
        {
            m_pBannerView.OnAdLoaded -= OnBannerLoaded;
            m_pBannerView.OnAdFailedToLoad -= BannerFailedToLoad;
            m_pBannerView.OnAdClosed -= BannerClosed;
            m_pBannerView.Destroy();
        }
        m_bIsPlayingBanner = false;
    }

    public void PreloadBanner(AdEvent pAdEvent, Action<bool, string> dOnBannerAvailabilityResponse)
    {
        string pZoneId = string.Empty;
        if (m_pAdNetworkConfig.Zones.TryGetValue(pAdEvent.ZoneName, out pZoneId))
        {
            m_bIsPreloadingBanner = true;
            m_dOnBannerAvailabilityResponse = dOnBannerAvailabilityResponse;

            // Any previous view is destroyed before a new one replaces it.
            HideBanner();
            // A smart-sized banner for the zone's ad unit ID, anchored to the bottom of the
            // screen.
            m_pBannerView = new GoogleMobileAds.Api.BannerView(pZoneId, GoogleMobileAds.Api.AdSize.SmartBanner, GoogleMobileAds.Api.AdPosition.Bottom);

            // Called when an ad request has successfully loaded.
            m_pBannerView.OnAdLoaded += OnBannerLoaded;
            // Called when an ad request failed to load.
            m_pBannerView.OnAdFailedToLoad += BannerFailedToLoad;
            // Called when the user returned from the app after an ad click.
            m_pBannerView.OnAdClosed += BannerClosed;

            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            m_pBannerView.LoadAd(request);
        }
        else
        {
            if (dOnBannerAvailabilityResponse != null)
            {
                dOnBannerAvailabilityResponse(false, "No banner available");
            }
        }
    }

    /// <summary>
    /// The banner is hidden right after loading so it only appears when ShowBanner is called. The
    /// response callback is kept and fires again on later loads while the banner is not showing;
    /// refreshes of a showing banner are ignored.
    /// </summary>
    private void OnBannerLoaded(object sender, EventArgs args)
    {
        // The preloading flag clears before the early return, so even a refresh of a showing
        // banner ends preloading.
        m_bIsPreloadingBanner = false;
        if (m_bIsPlayingBanner)
        {
            return;
        }
        m_bIsBannerLoaded = true;
        m_pBannerView.Hide();
        if (m_dOnBannerAvailabilityResponse != null)
        {
            m_dOnBannerAvailabilityResponse(m_bIsBannerLoaded, string.Empty);
        }
    }

    private void BannerFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        m_bIsPreloadingBanner = false;
        // Loaded is cleared before the callback, so the callback receives false. The view is
        // destroyed, but unlike the interstitial path the callback is kept for later loads.
        m_bIsBannerLoaded = false;
        HideBanner();

        if (m_dOnBannerAvailabilityResponse != null)
        {
            m_dOnBannerAvailabilityResponse(m_bIsBannerLoaded, "No banner available");
        }
    }

    // Called when the banner is no longer viewable.
    private void BannerClosed(object sender, EventArgs e)
    {
        HideBanner();
    }

    #endregion
}
