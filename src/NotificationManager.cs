/*
 * Sets up OneSignal push notifications at startup and registers for them on demand when the device
 * has a network connection. Start turns off the automatic permission prompt, foreground display,
 * sound and vibration. It also clears notifications already shown. RegisterForPushNotifications
 * asks OneSignal to register and logs the IDs it reports back.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : DGSingleton<NotificationManager>
{
		void Start ()
		{
				var settings = new Dictionary<string, bool> ();
				settings.Add ("kOSSettingsAutoPrompt", false);

				OneSignal 
				.StartInit (Define.OneSignalID, Define.GoogleProjectID)
				.InFocusDisplaying (OneSignal.OSInFocusDisplayOption.None)
				.Settings (settings)
				.EndInit ();

				OneSignal.ClearOneSignalNotifications ();
				OneSignal.EnableSound (false);
				OneSignal.EnableVibrate (false);
		}

		public void RegisterForPushNotifications ()
		{
				if (Application.internetReachability != NetworkReachability.NotReachable) {					
						Debug.Log ("RegisterForPushNotifications()");
						OneSignal.RegisterForPushNotifications ();
						OneSignal.IdsAvailable (OnIdsAvailable);
				}
		}

		public void OnIdsAvailable (string oneSignalId, string pushToken)
		{
				Debug.Log (string.Format ("oneSignalId : {0} pushToken : {1}", oneSignalId, pushToken));
		}

		public static void SendLocalNotification ()
		{
		}
}
