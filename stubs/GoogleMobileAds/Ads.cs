// Stand-in for the Google Mobile Ads (AdMob) SDK (not the real package): banners and interstitials that
// load at once and print what would show.
using System;
using UnityStandIn;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        readonly string m_name;

        AdSize(string name)
        {
            m_name = name;
        }

        public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

        public override string ToString()
        {
            return m_name;
        }
    }

    public class AdRequest
    {
        AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        readonly string m_adUnitId;
        readonly AdSize m_size;
        readonly AdPosition m_position;
        bool m_destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable CS0067
        // Raised by the real SDK when a person taps the banner; nobody can tap here.
        public event EventHandler<EventArgs> OnAdOpening;
#pragma warning restore CS0067
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            m_adUnitId = adUnitId;
            m_size = size;
            m_position = position;
        }

        public void LoadAd(AdRequest request)
        {
            if (m_destroyed)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "The banner was destroyed." });
                return;
            }
            Player.Print("[AdMob] banner " + m_adUnitId + " loaded (" + m_size + ", " + m_position + ")");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            if (!m_destroyed)
            {
                Player.Print("[AdMob] banner " + m_adUnitId + " shown at " + m_position);
            }
        }

        public void Hide()
        {
            if (!m_destroyed)
            {
                Player.Print("[AdMob] banner " + m_adUnitId + " hidden");
            }
        }

        public void Destroy()
        {
            if (!m_destroyed)
            {
                m_destroyed = true;
                Player.Print("[AdMob] banner " + m_adUnitId + " destroyed");
            }
        }
    }

    public class InterstitialAd
    {
        readonly string m_adUnitId;
        bool m_loaded;
        bool m_destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            m_adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            if (m_destroyed)
            {
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "The interstitial was destroyed." });
                return;
            }
            m_loaded = true;
            Player.Print("[AdMob] interstitial " + m_adUnitId + " loaded");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return m_loaded && !m_destroyed;
        }

        public void Show()
        {
            if (!IsLoaded())
            {
                Player.Print("[AdMob] interstitial " + m_adUnitId + " not shown: not loaded");
                return;
            }
            m_loaded = false;
            Player.Print("[AdMob] interstitial " + m_adUnitId + " shown, then closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            m_loaded = false;
            m_destroyed = true;
        }
    }
}
