/*
 * Holds the scene's shared UI references and a static instance that other scripts reach. On start
 * it loads saved user data and restores ad-free and theme unlocks from validated store receipts.
 * It then refreshes the ad counters, hint labels and theme lockers from the static values and
 * starts the background music. SetTheme copies one theme's sprites and colors into the scene
 * images, and into public sprite and texture fields. The remaining methods are button handlers for
 * links, achievements, settings and analytics events.
 */
using DG.Tweening;
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ObjectController : MonoBehaviour {


	/// <summary>
	/// Null until the first instance's Awake runs.
	/// </summary>
	public static ObjectController Instance {
		get {
			return _instance;
		}
	}

	private static ObjectController _instance;

	public GameObject[] m_canvas;
	public GameObject m_canvasMain;
	public GameObject m_popupTutorial;
	public GameObject m_popupGameResult;
	public GameObject m_popupGameFail;
	public GameObject m_popupShop;
	public GameObject m_popupDailyBonus;
	public GameObject m_popupAdBonus;
	public GameObject m_popupSetting;
	public GameObject m_popupPause;
	public GameObject m_popupReview;
	public GameObject m_popupNoAds;
	public GameObject m_btnBackToLevel;
	public GameObject m_btnBackToChapter;
	public GameObject m_mainTextLevelBg;
	public GameObject[] m_modeObjects;

	public Text m_textTitleHintCount;
	public Text m_textChapterHintCount;
	public Text m_textMainHintCount;

	public GameObject m_theme1Locker;
	public GameObject m_theme2Locker;
	public GameObject m_theme3Locker;

	public Text m_textLevel;

	public ThemeSetting[] m_themes;

	public Image m_hillT_L;
	public Image m_hillT_R;
	public Image m_fenceT;

	public Image m_guardT;
	public Image m_guardT_L;
	public Image m_guardT_R;

	public Image m_guardS_L;
	public Image m_guardS_R;

	public Image m_guardB_L;
	public Image m_guardB_R;

	public Image m_hillB_L;
	public Image m_hillB_R;
	public Image m_fenceB;
	public Image m_fenceB2;
	public Image m_underBg;

	public Camera m_mainCamera;
	public Camera m_uiCamera;

	public Sprite m_house;
	public Sprite m_endHouse;
	public Sprite m_bannerBoarder;
	public Sprite m_locker;

	public Texture m_lineTexture;

	public Image m_imageGameCenter;
	public Sprite m_spriteGameCenterGoogle;
	public Sprite m_spriteGameCenterIOS;

	public Sprite[] m_rookieFaces;
	public Sprite[] m_completeSprites;
	public Sprite[] m_banners;
	public string[] m_bannerUrls;

	public Text[] m_textNeedAdsCount;
	public int[] m_needAdsCount;

	/// <summary>
	/// Keeps the first instance; any later one leaves the static reference pointing at it.
	/// </summary>
	public virtual void Awake() {
		if(_instance == null) {
			_instance = this;
		}
	}

	void Start() {
		
		if (m_imageGameCenter != null && m_spriteGameCenterGoogle != null) {
			m_imageGameCenter.sprite = m_spriteGameCenterGoogle;
		}
		
		// Loading must come first: the receipt checks below save the whole user data, and saving
		// before a load would write default counts and levels over the stored ones.
		Static.LoadUserData();

		if (DGSingleton<StoreManager>.Instance.iapController != null) {
			var noAdsProduct = DGSingleton<StoreManager>.Instance.iapController.products.WithID(Define.IAP_ADS_FREE);
			// A product counts as owned only when it exists, has a receipt, passes validation and
			// its id matches. Ads-free is set on the game data, not on the saved static values.
			if (noAdsProduct != null && noAdsProduct.hasReceipt && DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt(noAdsProduct) && noAdsProduct.definition.id.CompareTo(Define.IAP_ADS_FREE) == 0) {
				DGSingleton<GameData>.Instance.IsAdsFree = true;
			}

			var theme1Product = DGSingleton<StoreManager>.Instance.iapController.products.WithID(Define.IAP_THEME_1);
			if (theme1Product != null && theme1Product.hasReceipt && DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt(theme1Product) && theme1Product.definition.id.CompareTo(Define.IAP_THEME_1) == 0) {

				// Each theme purchase unlocks the last chapter of the matching mode and is saved
				// at once.
				Static.s_isOpenMode1LastChapter = true;
				Static.SaveUserData();
				
			}

			var theme2Product = DGSingleton<StoreManager>.Instance.iapController.products.WithID(Define.IAP_THEME_2);
			if (theme2Product != null && theme2Product.hasReceipt && DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt(theme2Product) && theme2Product.definition.id.CompareTo(Define.IAP_THEME_2) == 0) {

				Static.s_isOpenMode2LastChapter = true;
				Static.SaveUserData();
				
			}

			var theme3Product = DGSingleton<StoreManager>.Instance.iapController.products.WithID(Define.IAP_THEME_3);
			if (theme3Product != null && theme3Product.hasReceipt && DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt(theme3Product) && theme3Product.definition.id.CompareTo(Define.IAP_THEME_3) == 0) {

				Static.s_isOpenMode3LastChapter = true;
				Static.SaveUserData();
			}
		}
		
		// These read the values just loaded and unlocked, so they must run after the receipt
		// checks.
		SetNeedAdsCount();
		SetHintText();
		SetThemeLocker();
		
		SoundManager.Instance.PlayBg("MainBg");
	}

	public void SetNeedAdsCount() {
		// Expects m_needAdsCount to be at least as long as the label array. Each label shows the
		// shared shown-ads count over its own target, for example 3/5.
		for (int i = 0; i < m_textNeedAdsCount.Length; i++) {
			m_textNeedAdsCount[i].text = string.Format("{0}/{1}", Static.s_shownAdsCount, m_needAdsCount[i]);
		}
	}

	/// <summary>
	/// All three hint labels show the same shared count; any unset label is skipped.
	/// </summary>
	public void SetHintText() {
		if (m_textTitleHintCount != null) {
			m_textTitleHintCount.text = string.Format("{0}", Static.s_hintCount);
		}

		if (m_textChapterHintCount != null) {
			m_textChapterHintCount.text = string.Format("{0}", Static.s_hintCount);
		}

		if (m_textMainHintCount != null) {
			m_textMainHintCount.text = string.Format("{0}", Static.s_hintCount);
		}
	}

	/// <summary>
	/// Only hides the lockers of unlocked modes; it never shows one again.
	/// </summary>
	public void SetThemeLocker() {
		if (m_theme1Locker != null && Static.s_isOpenMode1LastChapter) {
			m_theme1Locker.SetActive(false);
		}
		if (m_theme2Locker != null && Static.s_isOpenMode2LastChapter) {
			m_theme2Locker.SetActive(false);
		}
		if (m_theme3Locker != null && Static.s_isOpenMode3LastChapter) {
			m_theme3Locker.SetActive(false);
		}
	}

	public void SetTheme(int index) {
		// An index at or past the theme count leaves everything unchanged.
		if (m_themes.Length > index) {
			if (m_hillT_L != null) { m_hillT_L.sprite = m_themes[index].m_hillT; }
			if (m_hillT_R != null) { m_hillT_R.sprite = m_themes[index].m_hillT; }
			if (m_fenceT != null) {
				m_fenceT.sprite = m_themes[index].m_fenceT;
				// Tiled, so the fence sprite repeats across the image instead of stretching.
				m_fenceT.type = Image.Type.Tiled;
			}
			// A theme sprite left unset keeps the current one. The single top guard uses
			// m_guardLT, while the left and right top pieces share m_guardT.
			if (m_themes[index].m_guardLT != null && m_guardT != null) { m_guardT.sprite = m_themes[index].m_guardLT; }
			if (m_themes[index].m_guardT != null && m_guardT_L != null && m_guardT_R != null) {
				m_guardT_L.sprite = m_themes[index].m_guardT;
				m_guardT_R.sprite = m_themes[index].m_guardT;
			}
			if (m_themes[index].m_guardLS != null && m_guardS_L != null && m_guardS_R != null) {
				m_guardS_L.sprite = m_themes[index].m_guardLS;
				m_guardS_R.sprite = m_themes[index].m_guardLS;
			}
			if (m_themes[index].m_guardB != null && m_guardB_L != null && m_guardB_R != null) {
				m_guardB_L.sprite = m_themes[index].m_guardB;
				m_guardB_R.sprite = m_themes[index].m_guardB;
			}
			if (m_themes[index].m_hillB != null && m_hillB_L != null && m_hillB_R != null) {
				m_hillB_L.sprite = m_themes[index].m_hillB;
				m_hillB_R.sprite = m_themes[index].m_hillB;
			}
			if (m_themes[index].m_fenceB != null && m_fenceB != null) {
				m_fenceB.sprite = m_themes[index].m_fenceB;
				m_fenceB.type = Image.Type.Tiled;
				if (m_fenceB2 != null) {
					m_fenceB2.sprite = m_themes[index].m_fenceB;
					m_fenceB2.type = Image.Type.Tiled;
				}
			}
			// These fields are replaced only when the theme supplies a value, so a theme without a
			// house sprite keeps the previous one.
			if (m_themes[index].m_house != null) {
				m_house = m_themes[index].m_house;
			}
			if (m_themes[index].m_endHouse != null) {
				m_endHouse = m_themes[index].m_endHouse;
			}
			if (m_themes[index].m_lineTexture != null) {
				m_lineTexture = m_themes[index].m_lineTexture;
			}
			if (m_themes[index].m_bannerBoarder != null) {
				m_bannerBoarder = m_themes[index].m_bannerBoarder;
			}
			if (m_themes[index].m_locker != null) {
				m_locker = m_themes[index].m_locker;
			}
			// Colors are always copied, even when left at their default in the theme.
			if (m_underBg != null) {
				m_underBg.color = m_themes[index].m_underColor;
			}
			if (m_mainCamera != null) {
				m_mainCamera.backgroundColor = m_themes[index].m_cameraColor;
			}
		}
	}

	public void OpenUrl(string url) {
		Application.OpenURL(url);
	}

	public void OpenFacebookPage()
	{
		// Opens the page in the native app when it is installed, otherwise in the browser.
		if (DGNative.IsFacebookAppInstalled()) {
			Application.OpenURL("fb://page/000000000000000");
		} else {
			Application.OpenURL("https://www.facebook.com/examplestudio/");
		}
	}

	public void ShowAchievement() {
		DGSingleton<GameCenterManager>.Instance.ShowAchieveMent();
	}

	public void ShowSetting() {
		// During a game this shows the pause popup instead of the settings popup.
		if (GameManager.s_isActive) {
			if (m_popupPause != null) {
				m_popupPause.SetActive(true);
			}
		}
		else {
			if (m_popupSetting != null) {
				m_popupSetting.SetActive(true);
			}
		}
	}

	public void OnTitleButtonLogEvent(string eventName)
	{
		LogEventGAv4ForButton("Title", eventName);
	}

	public void OnChapterButtonLogEvent(string eventName)
	{
		LogEventGAv4ForButton("Chapter", eventName);
	}

	/// <summary>
	/// Logs the same event name under the Game or Level action, depending on whether a game is
	/// active.
	/// </summary>
	public void OnMainButtonLogEvent(string eventName)
	{
		if (GameManager.s_isActive) {
			LogEventGAv4ForButton("Game", eventName);
		}
		else {
			LogEventGAv4ForButton("Level", eventName);
		}
	}

	/// <summary>
	/// Button clicks are logged under the ClickEvent category with value zero; logging is skipped
	/// when there is no analytics instance.
	/// </summary>
	public void LogEventGAv4ForButton(string eventAction, string eventLabel)
	{
		if (GoogleAnalyticsV4.getInstance() != null) {
			GoogleAnalyticsV4.getInstance().LogEvent("ClickEvent", eventAction, eventLabel, 0);
		}
	}

	/// <summary>
	/// Same as above, but under the GameEvent category.
	/// </summary>
	public void LogEventGAv4ForLevel(string eventAction, string eventLabel)
	{
		if (GoogleAnalyticsV4.getInstance() != null) {
			GoogleAnalyticsV4.getInstance().LogEvent("GameEvent", eventAction, eventLabel, 0);
		}
	}
}
