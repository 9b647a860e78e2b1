// Stand-in for the OneSignal push-notification SDK (not the real package): it prints what it would set up
// and hands out a player id made once per process, with a push token once registered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

public class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        readonly string m_appId;
        readonly string m_googleProjectNumber;
        OSInFocusDisplayOption m_display = OSInFocusDisplayOption.InAppAlert;
        Dictionary<string, bool> m_settings = new Dictionary<string, bool>();

        internal UnityBuilder(string appId, string googleProjectNumber)
        {
            m_appId = appId;
            m_googleProjectNumber = googleProjectNumber;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display)
        {
            m_display = display;
            return this;
        }

        public UnityBuilder Settings(Dictionary<string, bool> settings)
        {
            m_settings = new Dictionary<string, bool>(settings);
            return this;
        }

        public void EndInit()
        {
            string settings = string.Join(", ", m_settings.Select(p => p.Key + "=" + p.Value));
            Player.Print("[OneSignal] init: app " + m_appId + ", project " + m_googleProjectNumber + ", in focus " + m_display + ", settings {" + settings + "}");
        }
    }

    static readonly string s_playerId = Guid.NewGuid().ToString();
    static bool s_registered;

    static OneSignal()
    {
        Player.Resetting += () => s_registered = false;
    }

    OneSignal()
    {
    }

    public static UnityBuilder StartInit(string appId, string googleProjectNumber)
    {
        return new UnityBuilder(appId, googleProjectNumber);
    }

    public static void ClearOneSignalNotifications()
    {
        Player.Print("[OneSignal] notifications cleared");
    }

    public static void EnableSound(bool enable)
    {
        Player.Print("[OneSignal] sound " + (enable ? "on" : "off"));
    }

    public static void EnableVibrate(bool enable)
    {
        Player.Print("[OneSignal] vibration " + (enable ? "on" : "off"));
    }

    public static void RegisterForPushNotifications()
    {
        s_registered = true;
        Player.Print("[OneSignal] registered for push notifications");
    }

    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        if (callback != null)
        {
            callback(s_playerId, s_registered ? "token-" + s_playerId.Replace("-", string.Empty) : null);
        }
    }
}
