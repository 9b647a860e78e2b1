using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobBanner : DGSingleton<AdmobBanner>
{
    BannerView adMobBanner;

    public bool isBannerShow = false;
    bool isBannerLoaded = false;

    public Action OnAdLoadedCallback = null;

    public void Init()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("Admob Network Not reachable");
            return;
        }

        if (DGSingleton<GameData>.Instance.IsAdsFree)
        {
            Debug.LogError("Admob Ads Free");
            return;
        }

        adMobBanner = new BannerView(Define.AdMobBannerKey,
            AdSize.SmartBanner, AdPosition.Bottom);

        adMobBanner.OnAdLoaded += OnAdLoaded;
        adMobBanner.OnAdOpening += AdMobBanner_OnAdOpening;
        adMobBanner.OnAdFailedToLoad += OnAdFailedToLoad;

        AdRequest adRequest = new AdRequest.Builder().Build();

        adMobBanner.LoadAd(adRequest);
    }

    public int GetBannerHeight()
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree == true)
            return 0;

#if UNITY_EDITOR
#else
        using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject adSize = new AndroidJavaClass("com.google.android.gms.ads.AdSize").GetStatic<AndroidJavaObject>("SMART_BANNER");
            var height = adSize.Call<int>("getHeightInPixels", currentActivity);

            Debug.LogError("AdSize : " + height);
            return height;
        }
#endif
        return 0;
    }

    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }

    public float GetBannerSizeRate()
    {
        return Screen.dpi / 160;
    }

    public void Show()
    {
        isBannerShow = true;

        if (adMobBanner != null)
        {
            adMobBanner.Show();
        }
        else
        {
            Debug.LogError("Admob Banner is Null");
        }
    }

    public void Hide()
    {
        isBannerShow = false;

        if (adMobBanner != null)
        {
            adMobBanner.Hide();
        }
    }

    public void ResetAd()
    {
        DestroyBanner();
        Init();
    }

    public void DestroyBanner()
    {
        if (adMobBanner != null)
        {
            adMobBanner.OnAdLoaded -= OnAdLoaded;
            adMobBanner.OnAdOpening -= AdMobBanner_OnAdOpening;
            adMobBanner.OnAdFailedToLoad -= OnAdFailedToLoad;
            adMobBanner.Destroy();
            adMobBanner = null;

            isBannerLoaded = false;
        }
    }

    private void AdMobBanner_OnAdOpening(object sender, EventArgs e)
    {
        Debug.LogError("Admob Ads Opening");

        if (OnAdLoadedCallback != null)
        {
            OnAdLoadedCallback.Invoke();
        }
    }

    void OnAdLoaded(object sender, EventArgs args)
    {
        Debug.LogError("Admob Ads Loaded");

        BannerView bannerView = (BannerView)sender;
        if (isBannerShow == false)
        {
            bannerView.Hide();
            Debug.LogError("Admob Ads Loaded => Hide");
        }
        else
        {
            bannerView.Show();
        }

        isBannerLoaded = true;
    }

    void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        BannerView bannerView = (BannerView)sender;

        if (bannerView != null)
        {
            bannerView.Destroy();
        }
        adMobBanner = null;

        isBannerLoaded = false;

        Debug.LogError("Admob Banner Load Failed :: " + args.Message);
    }
}
