using System;
using Solmevio.AdSystem.Config;

namespace Solmevio.AdSystem
{
    /// <summary>
    /// A banner ad service. The ad system asks services in ascending Priority.
    /// </summary>
    public interface IRenrenorBanner
    {
        int Priority { get; }

        void InitializeBanner(AdSystemConfig pConfiguration);

        bool IsBannerInitialized();

        bool AreBannersAvailable(AdEvent pAdEvent);

        bool IsPreloadingBanner();

        /// <summary>
        /// The callback tells whether a banner became available, with the error if not.
        /// </summary>
        void PreloadBanner(AdEvent pAdEvent, Action<bool, string> dOnAvailabilityResponse);

        bool IsPlayingBanner();

        /// <summary>
        /// The callback tells whether the banner was shown.
        /// </summary>
        void ShowBanner(AdEvent pAdEvent, Action<bool> dOnBannerShown);

        void HideBanner();
    }
}
