// Stand-in for Google Mobile Ads (GoogleMobileAds.Api; outside ad service, not available here): every ad loads at once, shows nothing and closes at once.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize() { }
    }

    public enum AdPosition
    {
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool m_bLoaded;
        private bool m_bDestroyed;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// Here the ad loads at once and never fails, unlike the SDK, which loads over the network
        /// and may raise OnAdFailedToLoad.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            if (m_bDestroyed)
                return;
            m_bLoaded = true;
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return m_bLoaded;
        }

        /// <summary>
        /// An interstitial shows once: it is used up and closes at once.
        /// </summary>
        public void Show()
        {
            if (!m_bLoaded)
                return;
            m_bLoaded = false;
            if (OnAdClosed != null)
                OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            m_bDestroyed = true;
            m_bLoaded = false;
        }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        private bool m_bDestroyed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            if (m_bDestroyed)
                return;
            if (OnAdLoaded != null)
                OnAdLoaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Nothing is drawn, so showing and hiding change nothing.
        /// </summary>
        public void Show()
        {
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
            m_bDestroyed = true;
        }
    }
}
