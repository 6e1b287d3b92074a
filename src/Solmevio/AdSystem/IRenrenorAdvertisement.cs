using System;
using Solmevio.AdSystem.Config;

namespace Solmevio.AdSystem
{
    /// <summary>
    /// A full-screen ad service. The ad system asks services in ascending Priority.
    /// </summary>
    public interface IRenrenorAdvertisement
    {
        int Priority { get; }

        void InitializeAd(AdSystemConfig pConfiguration);

        bool IsAdInitialized();

        bool AreAdsAvailable(AdEvent pAdEvent);

        bool IsPreloadingAd();

        /// <summary>
        /// The callback tells whether an ad became available, with the error if not.
        /// </summary>
        void PreloadAd(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse);

        bool IsPlayingAd();

        void ShowAd(AdEvent pAdEvent, Action<RenrenorAdSystem.AdResult> dOnAdFinished);
    }
}
