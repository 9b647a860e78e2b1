/*
 * Coordinates the game's ads: an AdMob bottom banner, AdMob image interstitials, and IronSource
 * interstitial and rewarded videos. Start sets all of it up unless the player is ads-free. The
 * IronSource handlers, attached while the component is enabled, restore audio, hide the waiting
 * Indicator and report rewards through the callback stored by ShowRewardedAds. RefreshBottomUI
 * lifts the listed bottom UI items above the banner; ads-free play and DestroyBanner put them back
 * at zero.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdsManager : MonoBehaviour
{
    static AdsManager _instance;
    public static AdsManager Instance { get { return _instance; } }

    public RectTransform adsPivot = null;
    public Camera uiCamera = null;
    public List<RectTransform> bottomItems = null;

    Action<bool> onRewarded = null;

    bool isShownVideo = false;
    DateTime pauseTime;

    // Use this for initialization
    void Awake()
    {
        // Each Awake overwrites the static instance, so Instance returns the last AdsManager to
        // wake.
        _instance = this;
    }

    void Start()
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            DGSingleton<AdmobBanner>.Instance.Init();
            DGSingleton<AdmobBanner>.Instance.Show();

            // AdmobBanner invokes this from its ad-opening event, which lays the bottom items out
            // again.
            DGSingleton<AdmobBanner>.Instance.OnAdLoadedCallback = () =>
            {
                RefreshBottomUI();
            };

            // The first-launch interstitial also requires the ADS_SHOW_FIRST config flag.
            if (DGSingleton<GameData>.Instance.IsFirstTime && DGSingleton<Config>.Instance.ADS_SHOW_FIRST)
            {
                DGSingleton<AdmobInterstitial>.Instance.InitAndShow();
            }

            IronSource.Agent.shouldTrackNetworkState(true);
            IronSource.Agent.init(Define.IRON_SRC_KEY);
            IronSource.Agent.validateIntegration();
            IronSource.Agent.loadInterstitial();

            // Laid out once now; in the editor GetBannerHeight returns 0, so the items go to the
            // local point of the screen's bottom edge.
            RefreshBottomUI();
        }
        else
        {
            // Ads-free: every bottom item sits at its anchor with no banner offset.
            for (int i = 0; i < this.bottomItems.Count; i++)
            {
                this.bottomItems[i].anchoredPosition = Vector2.zero;
            }
        }
    }

    void OnEnable()
    {
        // The same six handlers are attached here and detached in OnDisable, so a disabled manager
        // receives no IronSource events.
        IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += OnInterstitialAdSucceeded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    void OnDisable()
    {
        IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= OnInterstitialAdSucceeded;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    public void ShowVideoAds()
    {
        StartCoroutine(_showVideoAds());
    }

    public void ShowVideoImmediate(float delay = 0.0f)
    {
        StartCoroutine(_showVideoAdsImmediate(delay));
    }

    /// <summary>
    /// Acts only when an IronSource interstitial is ready: resets adPlayCount, shows the Indicator,
    /// waits two seconds, then shows it; otherwise it only starts loading one for a later call.
    /// </summary>
    IEnumerator _showVideoAds()
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            isShownVideo = true;

            if (IronSource.Agent.isInterstitialReady())
            {
                DGSingleton<GameData>.Instance.adPlayCount = 0;

                DGSingleton<Indicator>.Instance.Show(true);

                yield return new WaitForSeconds(2.0f);

                IronSource.Agent.showInterstitial();
            }
            else
            {
                IronSource.Agent.loadInterstitial();
            }

            //대기창 끄기
            DGSingleton<Indicator>.Instance.Hide();
        }

        yield break;
    }

    /// <summary>
    /// Same flow as _showVideoAds, but the wait before showing is the delay argument instead of two
    /// seconds.
    /// </summary>
    IEnumerator _showVideoAdsImmediate(float delay)
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            isShownVideo = true;

            if (IronSource.Agent.isInterstitialReady())
            {
                DGSingleton<GameData>.Instance.adPlayCount = 0;

                DGSingleton<Indicator>.Instance.Show(true);

                yield return new WaitForSeconds(delay);

                IronSource.Agent.showInterstitial();
            }
            else
            {
                IronSource.Agent.loadInterstitial();
            }

            //대기창 끄기
            DGSingleton<Indicator>.Instance.Hide();
        }

        yield break;
    }

    void OnInterstitialAdClosed()
    {
        // Records the close time in pauseTime and starts loading the next interstitial so a later
        // call can find one ready.
        pauseTime = DateTime.UtcNow;
        IronSource.Agent.loadInterstitial();

        // UnPause BG Audio
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayBgForAds();
        }
    }

    /// <summary>
    /// Audio is paused once the interstitial is on screen, matching the resume in
    /// OnInterstitialAdClosed.
    /// </summary>
    void OnInterstitialAdSucceeded()
    {
        // Pause BG Audio
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PauseBgForAds();
        }
    }

    public void ShowImageInterstitial()
    {
        // Image interstitials go through AdMob rather than IronSource and are skipped for ads-free
        // players.
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            isShownVideo = true;

            DGSingleton<AdmobInterstitial>.Instance.InitAndShow();
        }
    }

    /// <summary>
    /// 리워드 보상형 광고를 보여준다.
    /// </summary>
    public void ShowRewardedAds(Action<bool> callback)
    {
        isShownVideo = true;

        // Only the latest callback is kept; a second call before the first result arrives replaces
        // it.
        onRewarded = callback;

        DGSingleton<Indicator>.Instance.Show(true);

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PauseBgForAds();
        }

        // Audio is paused before the video is requested; the closed or show-failed handler resumes
        // it.
        IronSource.Agent.showRewardedVideo();
    }

    void RewardedVideoAdClosedEvent()
    {
        // Hidden here too, for a video closed before its reward.
        DGSingleton<Indicator>.Instance.Hide();

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayBgForAds();
        }
    }

    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
    }

    /// <summary>
    /// Passes true to the callback stored by ShowRewardedAds, if one is set.
    /// </summary>
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("Maze : RewardedVideoEvent");

        DGSingleton<Indicator>.Instance.Hide();

        if (onRewarded != null)
        {
            Debug.Log("Maze : Run Callback");
            onRewarded(true);
        }
    }

    /// <summary>
    /// A failed show resumes audio itself and passes false, so the caller learns no reward will
    /// come.
    /// </summary>
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayBgForAds();
        }

        DGSingleton<Indicator>.Instance.Hide();

        if (onRewarded != null)
        {
            onRewarded(false);
        }
    }

    public void DestroyBanner()
    {
        DGSingleton<AdmobBanner>.Instance.DestroyBanner();

        // With the banner gone, bottom items drop back to their anchors.
        for (int i = 0; i < this.bottomItems.Count; i++)
        {
            this.bottomItems[i].anchoredPosition = Vector2.zero;
        }
    }

    public void RefreshBottomUI()
    {
        // The banner's pixel height is used as the screen point (0, height), converted to
        // adsPivot's local space through uiCamera, then scaled by Static.screenRate; only the y of
        // the result moves each item.
        float bannerHeight = DGSingleton<AdmobBanner>.Instance.GetBannerHeight();

        Vector2 bannerPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(adsPivot,
            new Vector2(0, bannerHeight), uiCamera,
            out bannerPos);

        bannerPos *= Static.screenRate;

        for (int i = 0; i < this.bottomItems.Count; i++)
        {
            this.bottomItems[i].anchoredPosition = new Vector2(0.0f, bannerPos.y);
        }
    }
}
