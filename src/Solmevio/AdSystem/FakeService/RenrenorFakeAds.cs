/*
 * Simulates an ad and banner provider so the ad system can run without a real network. Preload
 * calls start a coroutine that waits a set number of seconds, rolls a random number against an
 * availability fraction, stores the result and reports it through the caller's callback. ShowAd
 * saves the current time scale, pauses time through PooksUtility, fills and shows the fake ad UI,
 * and marks the ad as playing and used up. Banners work the same way, except that ShowBanner
 * reports success at once and HideBanner stops the banner display. A banner counts as available
 * only after a successful preload, while the banner is initialized and not already showing.
 */
using System;
using UnityEngine;
using Solmevio.AdSystem.Config;

namespace Solmevio.AdSystem.FakeService {

    public class RenrenorFakeAds : MonoBehaviour, IRenrenorAdvertisement, IRenrenorBanner {

        [Header("Ads")]

        [Tooltip("Duration for the fake ads.")]
        [SerializeField]
        private float m_fAdDuration = 5.0f;

        /// <summary>
        /// Each preload rolls a random value in 0 to 1 and marks the ad available when the roll is
        /// below this value; with 0.3, a roll of 0.25 succeeds and a roll of 0.4 fails.
        /// </summary>
        [Tooltip("Percentage of availability of fake ads. 0 == 0%, 1 == 100%")]
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float m_fAdAvailability = 1.0f;

        /// <summary>
        /// Seconds the preload coroutine waits through WaitForSeconds before it rolls for
        /// availability.
        /// </summary>
        [Tooltip("Time in seconds to preload an ad")]
        [SerializeField]
        private float m_fPreloadAdTime = 2.5f;

        //Shared Data
        private float m_fCurrentAdTime;
        private RenrenorFakeAdsUI m_pAdDisplay;
        private bool m_bIsAdInitialized;
        private bool m_bIsPlayingAd;
        private bool m_bShouldForceFinishAd;
        private bool m_bIsAdAvailable;
        private bool m_bIsPreloadingAd;
        /// <summary>
        /// Holds Time.timeScale as it was just before ShowAd paused time.
        /// </summary>
        private float m_fTimeScaleCache;
        private Action<RenrenorAdSystem.AdResult> m_dOnAdFinished;

        [Header("Banner")]

        [Tooltip("Percentage of availability of fake banners. 0 == 0%, 1 == 100%")]
        [Range(0f, 1f)]
        [SerializeField] 
        private float m_fBannerAvailability = 1.0f;
        
        [Tooltip("Time in seconds to preload an ad")]
        [SerializeField] private float m_fPreloadBannerTime = 2.5f;

        private float m_fCurrentBannerTime;

        private RenrenorFakeBannersUI m_pBannerDisplay;
        private bool m_bIsBannerInitialized;
        private bool m_bIsPlayingBanner;
        private bool m_bIsBannerAvailable;
        private bool m_bIsPreloadingBanner;

        public int Priority {
            get { return 1; }
        }

        public void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> dOnAdFinished) {

            // The cache is taken before pausing, so it holds the game's running time scale and not
            // the paused one.
            m_fTimeScaleCache = Time.timeScale;
            PooksUtility.SetTimescalePaused(true);
            m_dOnAdFinished = dOnAdFinished;
            m_pAdDisplay.AdText = "Showing Ad from Event: [" + pAdEvent.EventName + "]";
            m_pAdDisplay.Show();
            // Starts the countdown at the full configured duration, for example 5 seconds.
            m_fCurrentAdTime = m_fAdDuration;
            m_bIsPlayingAd = true;
            // The shown ad uses up the preloaded one, so a new preload is needed before the next
            // ad can be available.
            m_bIsAdAvailable = false;
        }

        public void ForceCloseAd() {
            if (m_bIsAdInitialized && m_bIsPlayingAd) {
                // Only raises a flag; the request is ignored when the ad is not initialized or not
                // playing.
                m_bShouldForceFinishAd = true;
            }
        }

        public bool AreAdsAvailable(AdEvent pAdEvent) {
            // Returns false for every event, whatever any preload has reported.
            return false;
        }

        public void InitializeAd(AdSystemConfig pConfiguration) {
            m_bIsAdInitialized = false;
        }

        public bool IsAdInitialized() {
            return m_bIsAdInitialized;
        }

        public bool IsPlayingAd() {
            return m_bIsPlayingAd;
        }

        public bool IsPreloadingAd() {
            return m_bIsPreloadingAd;
        }

        public void PreloadAd(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse) {
            //Check if the GameObject is active, if it's not we won't be able to run the coroutine.
            if (isActiveAndEnabled) {
                StartCoroutine(PreloadAdCoroutine(pAdEvent, dOnAvailabilityResponse));
            }
            else {
                // When the object is inactive no coroutine can run, so the caller is answered
                // false at once.
                if (dOnAvailabilityResponse != null) {
                    dOnAvailabilityResponse(false, "Not available");
                }
            }
        }

        private System.Collections.IEnumerator PreloadAdCoroutine(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse) {

            m_bIsPreloadingAd = true;
            yield return new WaitForSeconds(m_fPreloadAdTime);
            m_bIsPreloadingAd = false;
            // Writes the shared availability flag that ShowAd later clears.
            m_bIsAdAvailable = UnityEngine.Random.Range(0.0f, 1.0f) < m_fAdAvailability;

            if (dOnAvailabilityResponse != null) {
                dOnAvailabilityResponse(m_bIsAdAvailable, m_bIsAdAvailable ? String.Empty : "Not Available!");
            }
        }

        public void InitializeBanner(AdSystemConfig pConfiguration) {
            m_bIsBannerInitialized = false;
        }

        public bool IsBannerInitialized() {
            return m_bIsBannerInitialized;
        }

        public bool IsPlayingBanner() {
            return m_bIsPlayingBanner;
        }

        public bool IsPreloadingBanner() {
            return m_bIsPreloadingBanner;
        }

        public bool AreBannersAvailable(AdEvent pAdEvent) {
            // All three must hold: no banner showing, banner initialized, and a successful preload
            // not yet used by ShowBanner.
            return (!IsPlayingBanner() && IsBannerInitialized() && m_bIsBannerAvailable);
        }

        public void PreloadBanner(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse) {
            //Check if the GameObject is active, if it's not we won't be able to run the coroutine.
            if (isActiveAndEnabled) {
                StartCoroutine(PreloadBannerCoroutine(pAdEvent, dOnAvailabilityResponse));
            }
            else {
                if (dOnAvailabilityResponse != null) {
                    dOnAvailabilityResponse(false, "Not available!");
                }
            }
        }

        private System.Collections.IEnumerator PreloadBannerCoroutine(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse) {
            
            m_bIsPreloadingBanner = true;
            yield return new WaitForSeconds(m_fPreloadBannerTime);
            m_bIsPreloadingBanner = false;
            // Same availability roll as for ads, using the banner fraction.
            m_bIsBannerAvailable = UnityEngine.Random.Range(0.0f, 1.0f) < m_fBannerAvailability;

            if (dOnAvailabilityResponse != null) {
                dOnAvailabilityResponse(m_bIsBannerAvailable, m_bIsBannerAvailable ? String.Empty : "Not Available!");
            }
        }

        public void ShowBanner(AdEvent pAdEvent, Action<bool> dOnBannerShown) {

            m_pBannerDisplay.BannerText = "Showing Banner from Event: [" + pAdEvent.EventName + "]";
            m_pBannerDisplay.Show();
            m_bIsPlayingBanner = true;
            // Uses up the preloaded banner so AreBannersAvailable returns false until the next
            // successful preload.
            m_bIsBannerAvailable = false;

            if (dOnBannerShown != null) {
                // Success is reported before this method returns, because nothing here waits.
                dOnBannerShown(true);
            }

        }

        public void HideBanner() {
            m_pBannerDisplay.Stop();
            // Clears only the playing flag; availability stays false until another preload
            // succeeds.
            m_bIsPlayingBanner = false;
        }

        protected void OnEnable() {
            // Turns its own GameObject off each time it is enabled; while it is inactive,
            // PreloadAd and PreloadBanner answer false immediately instead of starting coroutines.
            gameObject.SetActive(false);
        }

    }
}
