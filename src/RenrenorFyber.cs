/*
 * Wraps the Fyber SDK behind IRenrenorAdvertisement. InitializeAd starts the SDK from the
 * "FyberNetwork" entry of the ad system configuration. PreloadAd then requests either a rewarded
 * video or an interstitial, depending on whether the event has a reward. Fyber's callback events,
 * subscribed only while the component is enabled, store the returned Ad in m_pVideoAd and answer
 * the pending availability callback. ShowAd plays the stored ad only if its format matches the
 * event, and OnAdFinished translates the SDK result into a RenrenorAdSystem.AdResult. Each stored
 * callback is set to null after it is invoked, so a later SDK event cannot answer the same request
 * twice.
 */
using UnityEngine;
using FyberPlugin;
using System;

using Solmevio.AdSystem.Config;
using Solmevio.AdSystem;

/// <summary>
/// Fyber ads plugin.
/// </summary>
public class RenrenorFyber : MonoBehaviour, IRenrenorAdvertisement
{
    #region VARIABLES

    /// <summary>
    /// Prefix that the Log, LogWarning and LogError helpers put in front of every message.
    /// </summary>
    private const string DEBUG_TITLE    = "[RenrenorFyber]: ";
    /// <summary>
    /// Key looked up in AdSystemConfig.AdNetworks; without a matching entry InitializeAd logs an
    /// error and leaves the plugin uninitialized.
    /// </summary>
    private const string ZONE_ID_KEY    = "FyberNetwork";
    /// <summary>
    /// Element names read through GetConfigValue from this network's XML node; a missing element
    /// yields an empty string, which is passed to Fyber as is.
    /// </summary>
    private const string SECURITY_TOKEN_KEY = "AndroidSecurityToken";
    private const string APP_ID_KEY     = "AndroidAppId";
    
    /// <summary>
    /// Set only when Fyber's Start returned non-null settings.
    /// </summary>
    private bool    m_bInitialized;
    /// <summary>
    /// True from the moment ShowAd starts a video until OnAdFinished or a native error resets it.
    /// </summary>
    private bool    m_bIsPlaying;
    /// <summary>
    /// True after PreloadAd issues a request, until an availability, request-failure or
    /// native-error callback clears it.
    /// </summary>
    private bool    m_bIsPreloading;

    private AdNetworkConfig     m_pAdNetworkConfig;
    /// <summary>
    /// Answer for the pending PreloadAd; a second PreloadAd before the SDK responds replaces it, so
    /// only the latest caller is answered.
    /// </summary>
    private Action<bool,string> m_pOnAvailabilityResponse;
    private Action<RenrenorAdSystem.AdResult> m_pOnAdFinished;

    /// <summary>
    /// Ad from the last successful preload; it is cleared when it finishes playing, when ShowAd
    /// rejects it for a format mismatch, or on a native error.
    /// </summary>
    private Ad      m_pVideoAd;

    #endregion

    #region MONO BEHAVIOUR

    /// <summary>
    /// The events are subscribed and unsubscribed in matching pairs, so a disabled component stops
    /// reacting to SDK callbacks.
    /// </summary>
    protected virtual void OnEnable ()
    {
        // Register FyberCallbacks events //
        FyberCallback.NativeError                   += OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable                   += OnAdAvailable;
        FyberCallback.AdNotAvailable                += OnAdNotAvailable;
        FyberCallback.RequestFail                   += OnRequestFail;
        FyberCallback.AdFinished                    += OnAdFinished;
    }

    protected virtual void OnDisable ()
    {
        // Unregister FyberCallbacks events //
        FyberCallback.NativeError                   -= OnNativeExceptionReceivedFromSDK;
        FyberCallback.AdAvailable                   -= OnAdAvailable;
        FyberCallback.AdNotAvailable                -= OnAdNotAvailable;
        FyberCallback.RequestFail                   -= OnRequestFail;
        FyberCallback.AdFinished                    -= OnAdFinished;
    }

    #endregion

    #region FYBER

    private void OnAdAvailable( Ad pAd )
    {
        // Preloading ends whether or not an ad came back.
        m_bIsPreloading = false;
        if (pAd != null)
        {
            m_pVideoAd = pAd;
            Log ("Preload finished! Video available!");
            if (m_pOnAvailabilityResponse != null)
                m_pOnAvailabilityResponse(true, String.Empty);
        }
        else
        {
            Log ("Preload finished! Video not available!");
            if (m_pOnAvailabilityResponse != null)
                m_pOnAvailabilityResponse(false, "Video was null!");
        }
        // Clearing the callback keeps later SDK events from answering this preload a second time.
        m_pOnAvailabilityResponse = null;
    }

    private void OnAdNotAvailable( AdFormat eAdFormat )
    {
        m_bIsPreloading = false;
        Log ("Preload finished! Video not available!");
        if (m_pOnAvailabilityResponse != null)
            m_pOnAvailabilityResponse(false, "Not available!");
        m_pOnAvailabilityResponse = null;
    }

    private void OnAdFinished( AdResult pAdResult )
    {
        // The format must be read before m_pVideoAd is cleared just below, because the switch
        // depends on it.
        AdFormat eAdFormat = m_pVideoAd.AdFormat;
        // Stop playing //
        m_pVideoAd      = null;
        m_bIsPlaying    = false;
        if (pAdResult != null)
        {
            // Mapping: a rewarded video with "CLOSE_FINISHED" gives FINISHED, "CLOSE_ABORTED"
            // gives ABORTED, and any other message falls through to UNAVAILABLE. Any interstitial
            // result gives FINISHED.
            switch (eAdFormat)
            {
            case AdFormat.REWARDED_VIDEO:
                if (pAdResult.Message == "CLOSE_FINISHED")
                {
                    if (m_pOnAdFinished != null)
                    {
                        m_pOnAdFinished (RenrenorAdSystem.AdResult.FINISHED);
                        m_pOnAdFinished = null;
                    }
                    return;
                }
                else if (pAdResult.Message == "CLOSE_ABORTED")
                {
                    if (m_pOnAdFinished != null)
                    {
                        m_pOnAdFinished (RenrenorAdSystem.AdResult.ABORTED);
                        m_pOnAdFinished = null;
                    }
                    return;
                }
                // Breaks out to the UNAVAILABLE report below, for rewarded results with an
                // unrecognized message.
                break;
            case AdFormat.INTERSTITIAL:
                if (m_pOnAdFinished != null)
                {
                    m_pOnAdFinished (RenrenorAdSystem.AdResult.FINISHED);
                    m_pOnAdFinished = null;
                }
                return;
            }
        }
        // Reached for a null result, an unrecognized rewarded message or any other ad format.
        if (m_pOnAdFinished != null)
        {
            m_pOnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
            m_pOnAdFinished = null;
        }
    }

    private void OnRequestFail( RequestError pError )
    {
        m_bIsPreloading = false;
        // The error is also forwarded as the availability message, so the caller sees the same
        // text as the log.
        Log ("Ad is not available! Error: " + pError.ToString());
        if (m_pOnAvailabilityResponse != null)
            m_pOnAvailabilityResponse (false, pError.ToString());
        m_pOnAvailabilityResponse = null;
    }

    /// <summary>
    /// Exceptions that were extracted from the fyber sdk will be received in this callback.
    /// </summary>
    /// <param name="sMessage">Exception message</param>
    private void OnNativeExceptionReceivedFromSDK(string sMessage)
    {
        // A native error resets all state and answers both pending callbacks: the preload with
        // false and the message, and the show with UNAVAILABLE.
        m_pVideoAd      = null;
        m_bIsPlaying    = false;
        m_bIsPreloading = false;
        
        sMessage = "Forwarding NativeException thrown by Fyber SDK to Unity, Message: " + sMessage;
        LogError (sMessage);

        if (m_pOnAvailabilityResponse != null)
        {
            m_pOnAvailabilityResponse (false, sMessage);
            m_pOnAvailabilityResponse = null;
        }

        if (m_pOnAdFinished != null)
        {
            m_pOnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
            m_pOnAdFinished = null;
        }
    }

    #endregion

    #region ADSYSTEM

    /// <summary>
    /// Starts Fyber.
    /// </summary>
    /// <param name="pConfiguration">Ad system configuration including this ad network zone ids.</param>
    public void InitializeAd(AdSystemConfig pConfiguration)
    {
        AdNetworkConfig pAdNetworkConfig;
        // A null configuration or a missing entry takes the else branch and leaves m_bInitialized
        // false.
        if (pConfiguration != null && pConfiguration.AdNetworks.TryGetValue (ZONE_ID_KEY, out pAdNetworkConfig))
        {
            // Stores the config for quick access //
            m_pAdNetworkConfig  = pAdNetworkConfig;
            // App ID of the App on Fyber's platform //
            string sId          = m_pAdNetworkConfig.GetConfigValue(APP_ID_KEY);

            // The SDK is started with the app id, the device's unique identifier as the user id,
            // and the security token.
            Settings pSettings  = Fyber
                                .With(sId)
                                .WithUserId(SystemInfo.deviceUniqueIdentifier)
                                .WithSecurityToken(m_pAdNetworkConfig.GetConfigValue(SECURITY_TOKEN_KEY))
                                .Start();

            // SDK logging is switched off.
            bool bEnableFyberLogging = false;
            FyberLogger.EnableLogging (bEnableFyberLogging);

            // Only non-null settings mark the plugin as initialized.
            if (pSettings != null)
                m_bInitialized = true;
        }
        else
        {
            Log ("ERROR: AdSystemConfig is either null or Fyber is not configured in the xml!");
        }
    }

    /// <summary>
    /// Checks if Fyber ads are initialized.
    /// </summary>
    public bool IsAdInitialized()
    {
        return m_bInitialized;
    }

    /// <summary>
    /// Checks if an ad is available.
    /// </summary>
    public bool AreAdsAvailable(AdEvent pAdEvent)
    {
        // The stored ad counts only if its format matches the event. For example, a preloaded
        // interstitial gives false for an event with a reward.
        bool bResult = false;
        if (m_pVideoAd != null)
        {
            if (pAdEvent.HasReward)
                bResult = (m_pVideoAd.AdFormat == AdFormat.REWARDED_VIDEO);
            else
                bResult = (m_pVideoAd.AdFormat == AdFormat.INTERSTITIAL);
        }
        Log ("Ads " + (bResult ? "available" : "not available") + "!");
        return bResult;
    }

    /// <summary>
    /// Shows an ad where the zone name is provided in the configuration. If ad is not available, then it callsback with AdFinished status UNAVAILABLE.
    /// </summary>
    public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> OnAdFinished)
    {
        Log ("Checking if there's a video to play...");
        // Check if ad type is correct (Reward or non reward) //
        if (m_pVideoAd != null)
        {
            Log ("There is a video to play!");
            if (pAdEvent.HasReward)
            {
                if (m_pVideoAd.AdFormat == AdFormat.REWARDED_VIDEO)
                {
                    Log ("Ad event has reward and ad is reward video! Playing...");
                    // The callback is stored before Start so that OnAdFinished can report the
                    // result.
                    m_pOnAdFinished = OnAdFinished;
                    m_bIsPlaying    = true;
                    m_pVideoAd.Start();
                    return;
                }
                else
                    Log ("Ad event has reward but ad is not reward video!");
            }
            else
            {
                if (m_pVideoAd.AdFormat == AdFormat.INTERSTITIAL)
                {
                    Log ("Ad event does not have reward and ad is interstitial! Playing...");
                    m_pOnAdFinished = OnAdFinished;
                    m_bIsPlaying    = true;
                    m_pVideoAd.Start();
                    return;
                }
                else
                    Log ("Ad event does not have reward but ad is not interstitial!");
            }
            // A mismatched ad is discarded, so a new PreloadAd is needed before the next show.
            m_pVideoAd      = null;
            m_bIsPlaying    = false;
        }
        // Reached when there is no ad or the format did not match, and reported as UNAVAILABLE
        // right away.
        if (OnAdFinished != null)
            OnAdFinished (RenrenorAdSystem.AdResult.UNAVAILABLE);
    }

    /// <summary>
    /// Checks if the ad is currently playing.
    /// </summary>
    public bool IsPlayingAd()
    {
        return m_bIsPlaying;
    }

    /// <summary>
    /// Checks if the ad is preloading.
    /// </summary>
    public bool IsPreloadingAd()
    {
        return m_bIsPreloading;
    }

    /// <summary>
    /// Loads an ad so it will be available when called ShowAd. Zone name defined in the configuration.
    /// </summary>
    public void PreloadAd(AdEvent pAdEvent, Action<bool,String> pOnAvailabilityResponse)
    {
        // Stored before the request is issued, so the SDK callbacks find it.
        m_pOnAvailabilityResponse = pOnAvailabilityResponse;
        if (pAdEvent.HasReward)
        {
            // Reward Video //
            RewardedVideoRequester.Create()
            .NotifyUserOnCompletion(false)
            .Request();
        }
        else
        {
            // Interstitial //
            InterstitialRequester.Create()
            .Request();
        }
        m_bIsPreloading = true;
    }

    /// <summary>
    /// Gets network's priority as defined in the configuration.
    /// </summary>
    public int Priority
    {
        get
        {
            // An unconfigured network gets Int32.MaxValue; since 0 is the highest priority, it
            // sorts last.
            if (m_pAdNetworkConfig != null)
                return m_pAdNetworkConfig.Priority;
            return Int32.MaxValue;
        }
    }

    #endregion

    #region LOG

    private void Log(string sMessage)
    {
        Debug.Log (DEBUG_TITLE + sMessage);
    }

    private void LogWarning(string sMessage)
    {
        Debug.LogWarning (DEBUG_TITLE + sMessage);
    }

    private void LogError(string sMessage)
    {
        Debug.LogError (DEBUG_TITLE + sMessage);
    }

    #endregion
}
