// Stand-in for the ironSource mediation SDK (not the real package): interstitials and rewarded videos that
// print what would show and raise the SDK's events at once.
using System;
using UnityStandIn;

public class IronSource
{
    static readonly IronSource s_agent = new IronSource();

    bool m_interstitialReady;

    static IronSource()
    {
        Player.Resetting += () => s_agent.m_interstitialReady = false;
    }

    IronSource()
    {
    }

    public static IronSource Agent => s_agent;

    public void shouldTrackNetworkState(bool track)
    {
        Player.Print("[ironSource] network state tracking " + (track ? "on" : "off"));
    }

    public void init(string appKey)
    {
        Player.Print("[ironSource] init with app key " + appKey);
        IronSourceEvents.RaiseRewardedVideoAvailabilityChanged(true);
    }

    public void validateIntegration()
    {
        Player.Print("[ironSource] integration validated");
    }

    public void loadInterstitial()
    {
        m_interstitialReady = true;
    }

    public bool isInterstitialReady()
    {
        return m_interstitialReady;
    }

    public void showInterstitial()
    {
        if (!m_interstitialReady)
        {
            Player.Print("[ironSource] interstitial not shown: none ready");
            return;
        }
        m_interstitialReady = false;
        Player.Print("[ironSource] interstitial shown, then closed");
        IronSourceEvents.RaiseInterstitialShown();
    }

    public void showRewardedVideo()
    {
        Player.Print("[ironSource] rewarded video shown, reward given, then closed");
        IronSourceEvents.RaiseRewardedVideoShown(new IronSourcePlacement());
    }

    public void onApplicationPause(bool isPaused)
    {
        Player.Print("[ironSource] application " + (isPaused ? "paused" : "resumed"));
    }
}

public static class IronSourceEvents
{
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
#pragma warning disable CS0414
    // Raised by the real SDK when a video cannot show; here every video shows.
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
#pragma warning restore CS0414

    static IronSourceEvents()
    {
        Player.Resetting += ResetState;
    }

    internal static void ResetState()
    {
        onInterstitialAdClosedEvent = null;
        onInterstitialAdShowSucceededEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
    }

    internal static void RaiseRewardedVideoAvailabilityChanged(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseInterstitialShown()
    {
        onInterstitialAdShowSucceededEvent?.Invoke();
        onInterstitialAdClosedEvent?.Invoke();
    }

    internal static void RaiseRewardedVideoShown(IronSourcePlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

// What the SDK hands to the rewarded and failed events; the game only passes them on.
public class IronSourcePlacement
{
}

public class IronSourceError
{
}
