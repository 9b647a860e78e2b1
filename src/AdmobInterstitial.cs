/*
 * Loads an AdMob interstitial and shows it as soon as it has loaded, pausing background audio
 * through SoundManager while it is on screen and resuming it when it closes. Each call to
 * InitAndShow replaces any earlier ad object.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobInterstitial : DGSingleton<AdmobInterstitial>
{
    InterstitialAd adMobInterstitial;

    public void InitAndShow()
    {
        // The old ad's handlers are detached before it is destroyed so that its events no longer
        // reach this object.
        if (adMobInterstitial != null)
        {
            adMobInterstitial.OnAdFailedToLoad -= OnAdFailedToLoad;
            adMobInterstitial.OnAdLoaded -= OnAdLoaded;
            adMobInterstitial.Destroy();
        }

        adMobInterstitial = new InterstitialAd(Define.AdMobInterstitialKey);

        adMobInterstitial.OnAdFailedToLoad += OnAdFailedToLoad;
        adMobInterstitial.OnAdLoaded += OnAdLoaded;
        adMobInterstitial.OnAdClosed += OnAdClosed;

        // Offline, the ad is created but no request is sent, so nothing shows.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            AdRequest request = new AdRequest.Builder().Build();
            adMobInterstitial.LoadAd(request);
        }
    }

    private void OnAdClosed(object sender, System.EventArgs e)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayBgForAds();
        }
    }

    public void OnAdLoaded(object sender, System.EventArgs args)
    {
        if (adMobInterstitial != null && adMobInterstitial.IsLoaded())
        {
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.PauseBgForAds();
            }

            adMobInterstitial.Show();
        }
    }

    public void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("OnAdFailedToLoad " + args.Message);
    }
}
