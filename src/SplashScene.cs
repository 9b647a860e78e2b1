/*
 * At startup, initializes the SDKs and services and logs the splash screen. It loads the game
 * scene once the splash animation ends.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using System.Collections.Generic;

public class SplashScene : MonoBehaviour {

	public AnimatorCallback m_animator;

	void Start() {
		FB.Init(delegate {
			FB.ActivateApp();
		});

		// NOTE: START InitOneSignal
		OneSignal
			.StartInit(Define.OneSignalID, Define.GoogleProjectID)
			.InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
			.Settings(new Dictionary<string, bool>() { { "kOSSettingsAutoPrompt", false } })
			.EndInit();
		// NOTE: END InitOneSignal

		// NOTE: START InitGameCenter
		DGSingleton<GameCenterManager>.Instance.Init();
		// NOTE: END InitGameCenter

		// NOTE: START InitConfig
		DGSingleton<Config>.Instance.Init();
		// NOTE: END InitConfig

		// NOTE: START InitIAP
		var storeManager = DGSingleton<StoreManager>.Instance;
		// The first list holds the hint packs. The second holds the ads-free and theme products,
		// whose receipts ObjectController checks at start.
		storeManager.SetupIap(Define.GooglePubkey, new List<string>() { Define.IAP_HINT_2, Define.IAP_HINT_5, Define.IAP_HINT_20, Define.IAP_HINT_50 }, new List<string>() { Define.IAP_ADS_FREE, Define.IAP_THEME_1, Define.IAP_THEME_2, Define.IAP_THEME_3 });
		// NOTE: End InitIAP
		
		if (GoogleAnalyticsV4.getInstance() != null) {
			GoogleAnalyticsV4.getInstance().LogScreen("Splash");
		}
		
		// Without an animator, the game scene is never loaded from here.
		if (m_animator != null) {
			m_animator.Play("Splash", () =>
			{
				SceneManager.LoadScene("GameScene");
			});
		}
	}
}
