/*
 * Drives one chapter button on a mode's chapter list. When enabled it shows the chapter's saved
 * progress for its game mode, and it listens to global EasyTouch events to press, release and open
 * the chapter. A press shrinks the button, a drag cancels the pending selection, and a release
 * over this same object logs the click, stores the selected chapter, applies its theme and asks
 * the tile manager to switch screens. A mode's last chapter stays inert until its unlock flag in
 * Static is set, either by enough rewarded ads or by a purchase the server confirms; both paths
 * save user data and refresh the theme lockers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class ButtonChapter : MonoBehaviour
{
    /// <summary>
    /// Chooses which of the three progress arrays and last-chapter unlock flags in Static this
    /// button reads.
    /// </summary>
    public GameMode m_gameMode;
    /// <summary>
    /// Index into the mode's progress array and the chapter handed on when selected; the logged
    /// chapter name is this index plus one.
    /// </summary>
    public int m_chapterIndex;
    /// <summary>
    /// Marks the chapter gated by the mode's last-chapter unlock flag; while that flag is false,
    /// touches on it do nothing.
    /// </summary>
    public bool m_isLastChapter = false;

    // Image Complete
    public Image m_imageComplete;

    // Text Complete
    public Text m_textComplete;

    // Image Clear
    public GameObject m_imageClear;

    /// <summary>
    /// Set when a drag begins anywhere on screen and cleared by the next touch-up, which then skips
    /// opening the chapter.
    /// </summary>
    public bool m_isDraging = false;

    /// <summary>
    /// Progress is stored as a percentage, so a stored 45 becomes a fill of 0.45 and the text
    /// "45%"; at 100 or more the text is left unchanged and the clear mark is shown instead. A mode
    /// other than the three listed updates nothing.
    /// </summary>
    void OnEnable()
    {
        if (m_gameMode == GameMode.Normal)
        {
            var fillAmount = Static.s_mode1LastLevel[m_chapterIndex] / 100f;
            if (fillAmount < 1F)
            {
                if (m_textComplete != null)
                    m_textComplete.text = string.Format("{0}%", Mathf.RoundToInt(fillAmount * 100f));
            }
            else
            {
                if (m_imageClear != null)
                    m_imageClear.SetActive(true);
            }

            if (m_imageComplete != null)
                m_imageComplete.fillAmount = fillAmount;
        }
        else if (m_gameMode == GameMode.DarkMode)
        {
            var fillAmount = Static.s_mode2LastLevel[m_chapterIndex] / 100f;
            if (fillAmount < 1F)
            {
                if (m_textComplete != null)
                    m_textComplete.text = string.Format("{0}%", Mathf.RoundToInt(fillAmount * 100f));
            }
            else
            {
                if (m_imageClear != null)
                    m_imageClear.SetActive(true);
            }

            if (m_imageComplete != null)
                m_imageComplete.fillAmount = fillAmount;
        }
        else if (m_gameMode == GameMode.Time)
        {
            var fillAmount = Static.s_mode3LastLevel[m_chapterIndex] / 100f;
            if (fillAmount < 1F)
            {
                if (m_textComplete != null)
                    m_textComplete.text = string.Format("{0}%", Mathf.RoundToInt(fillAmount * 100f));
            }
            else
            {
                if (m_imageClear != null)
                    m_imageClear.SetActive(true);
            }

            if (m_imageComplete != null)
                m_imageComplete.fillAmount = fillAmount;
        }
        // Subscribing here and unsubscribing in OnDisable keeps disabled buttons off the static
        // EasyTouch events, which would otherwise keep calling this object after it is disabled or
        // destroyed.
        SetEasyTouch(true);
    }

    void OnDisable()
    {
        SetEasyTouch(false);
    }

    void SetEasyTouch(Boolean isEnable)
    {
        if (isEnable)
        {
            // Register Events
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;

            EasyTouch.On_DragStart += OnDragStart;
        }
        else
        {
            // Unregister Events
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;

            EasyTouch.On_DragStart -= OnDragStart;
        }
    }

    /// <summary>
    /// Fires for any drag on screen, not only one on this button, so scrolling the chapter list
    /// restores this button's scale and cancels the selection the coming touch-up would make.
    /// </summary>
    void OnDragStart(Gesture gesture)
    {
        m_isDraging = true;

        transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
    }

    void OnTouchUp(Gesture gesture)
    {
		// A locked last chapter returns at once, so it neither rescales nor clears the drag flag.
		if (m_isLastChapter)
		{
			if (m_gameMode == GameMode.Normal)
			{
				if (Static.s_isOpenMode1LastChapter == false) return;
			}
			else if (m_gameMode == GameMode.DarkMode)
			{
				if (Static.s_isOpenMode2LastChapter == false) return;
			}
			else if (m_gameMode == GameMode.Time)
			{
				if (Static.s_isOpenMode3LastChapter == false) return;
			}
		}
		// Restores the scale set in OnTouchStart on every release, whether or not the release is
		// over this button.
		transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);

        // A release that ends a drag only clears the flag and opens nothing.
        if (m_isDraging == true)
        {
            m_isDraging = false;
            return;
        }
        m_isDraging = false;

        // EasyTouch events reach every subscribed button, so the picked object must be this very
        // GameObject and carry the ButtonChapter tag.
        if (gesture != null && gesture.GetCurrentPickedObject() != null &&
            gesture.GetCurrentPickedObject().CompareTag("ButtonChapter") && 
            gesture.GetCurrentPickedObject() == gameObject)
        {
            if (SoundManager.Instance != null)
                SoundManager.Instance.PlayFx("Button");

            // Selection is skipped while a screen switch is running, so repeated taps cannot start
            // a second switch; the click sound still plays.
            if (TileManager.Instance != null &&
                TileManager.Instance.m_switcher != null &&
                TileManager.Instance.m_switcher.m_isSwitching == false)
            {
                if (m_gameMode == GameMode.Normal)
                {
                    if (ObjectController.Instance != null)
                        ObjectController.Instance.LogEventGAv4ForButton("Click Normal Chapter", string.Format("Chapter {0}", m_chapterIndex + 1));
                }
                else if (m_gameMode == GameMode.DarkMode)
                {
                    if (ObjectController.Instance != null)
                        ObjectController.Instance.LogEventGAv4ForButton("Click Dark Chapter", string.Format("Chapter {0}", m_chapterIndex + 1));
                }
                else if (m_gameMode == GameMode.Time)
                {
                    if (ObjectController.Instance != null)
                        ObjectController.Instance.LogEventGAv4ForButton("Click Time Chapter", string.Format("Chapter {0}", m_chapterIndex + 1));
                }

                // The chosen index goes into shared static state before the theme for it is
                // applied and the tile manager switches screens.
                Static.s_selectedChapter = m_chapterIndex;

                ObjectController.Instance.SetTheme(m_chapterIndex);
                TileManager.Instance.OnSwitch(1, null);
            }
        }
    }

    /// <summary>
    /// Shrinks to 95% when pressed over this button, unless it is a locked last chapter; OnTouchUp
    /// or OnDragStart scales it back to 1.
    /// </summary>
    void OnTouchStart(Gesture gesture)
    {
        if (gesture != null && gesture.GetCurrentPickedObject() != null &&
            gesture.GetCurrentPickedObject().CompareTag("ButtonChapter") &&
            gesture.GetCurrentPickedObject() == gameObject)
        {
            if (m_isLastChapter)
            {
                if (m_gameMode == GameMode.Normal)
                {
                    if (Static.s_isOpenMode1LastChapter == false)
                        return;
                }
                else if (m_gameMode == GameMode.DarkMode)
                {
                    if (Static.s_isOpenMode2LastChapter == false)
                        return;
                }
                else if (m_gameMode == GameMode.Time)
                {
                    if (Static.s_isOpenMode3LastChapter == false)
                        return;
                }
            }
            transform.DOScale(new Vector3(0.95f, 0.95f, 1f), 0.1f);
        }
    }

    /// <summary>
    /// Each buy handler shows the busy indicator and starts a store purchase for one theme product;
    /// OnPurchasePerformed hides the indicator when the store answers.
    /// </summary>
    public void OnBuyTheme1()
    {
        Indicator.Instance.Show();
        StoreManager.Instance.PerformIAP(Define.IAP_THEME_1, OnPurchasePerformed);
    }

    public void OnBuyTheme2()
    {
        Indicator.Instance.Show();
        StoreManager.Instance.PerformIAP(Define.IAP_THEME_2, OnPurchasePerformed);
    }

    public void OnBuyTheme3()
    {
        Indicator.Instance.Show();
        StoreManager.Instance.PerformIAP(Define.IAP_THEME_3, OnPurchasePerformed);
    }

    /// <summary>
    /// Logs which mode's ad button was pressed, then plays a rewarded ad.
    /// </summary>
    public void ShowAdsForOpeningChapter()
    {
        if (m_gameMode == GameMode.Normal)
        {
            if (ObjectController.Instance != null)
                ObjectController.Instance.LogEventGAv4ForButton("Click Ads", "Mode Normal");
        }
        else if (m_gameMode == GameMode.DarkMode)
        {
            if (ObjectController.Instance != null)
                ObjectController.Instance.LogEventGAv4ForButton("Click Ads", "Mode Dark");
        }
        else if (m_gameMode == GameMode.Time)
        {
            if (ObjectController.Instance != null)
                ObjectController.Instance.LogEventGAv4ForButton("Click Ads", "Mode Time");
        }

        AdsManager.Instance.ShowRewardedAds((isRewarded) =>
        {
            // Only a completed reward counts: it shows the bonus popup and adds one to the shared
            // ad count before checking each mode's threshold.
            if(isRewarded)
            {
                if (ObjectController.Instance != null)
                    ObjectController.Instance.m_popupAdBonus.SetActive(true);

                Static.s_shownAdsCount++;

                int needAdsCount = 0;
                if (ObjectController.Instance != null &&
                    ObjectController.Instance.m_needAdsCount.Length > 0)
                {
                    // Thresholds are read at indexes 0, 1 and 2 for Normal, Dark and Time, and one
                    // of zero or less never unlocks. With thresholds {3, 5, 0}, the third rewarded
                    // ad opens the Normal last chapter, the fifth opens Dark, and Time stays
                    // locked.
                    needAdsCount = ObjectController.Instance.m_needAdsCount[0];
                    if(needAdsCount > 0 && Static.s_shownAdsCount >= needAdsCount)
                    {
                        Static.s_isOpenMode1LastChapter = true;
                    }

                    needAdsCount = ObjectController.Instance.m_needAdsCount[1];
                    if (needAdsCount > 0 && Static.s_shownAdsCount >= needAdsCount)
                    {
                        Static.s_isOpenMode2LastChapter = true;
                    }

                    needAdsCount = ObjectController.Instance.m_needAdsCount[2];
                    if (needAdsCount > 0 && Static.s_shownAdsCount >= needAdsCount)
                    {
                        Static.s_isOpenMode3LastChapter = true;
                    }
                }

                // The count and any new unlock flags are saved before the controller refreshes the
                // remaining-ads display and the theme lockers.
                Static.SaveUserData();

                if (ObjectController.Instance != null)
                {
                    ObjectController.Instance.SetNeedAdsCount();
                    ObjectController.Instance.SetThemeLocker();
                }
            }
        });
    }

    /// <summary>
    /// Called by the store with the purchase result; the indicator from the buy handler is hidden
    /// first, and on failure nothing else happens.
    /// </summary>
    void OnPurchasePerformed(bool isSuccess, JSONObject receipt, Product product)
    {
        Indicator.Instance.Hide();

        if (isSuccess)
        {
            // Shown again for the server check and hidden when the POST callback runs.
            Indicator.Instance.Show();

            // The request body holds the store receipt, bundle id, device id with hyphens removed
            // and lowercased, and app version; it is printed to text and encrypted into the form's
            // single params field.
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            string url = string.Format("{0}/purchase/cash", Define.ServerUrl);
            jsonObject.AddField("receipt", receipt);
            jsonObject.AddField("bundle_id", Application.identifier);
            jsonObject.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
            jsonObject.AddField("app_version", Application.version);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(jsonObject.Print()));
            DGWWW.Instance.POST(url, form, response =>
            {
                Indicator.Instance.Hide();

                if (response != null)
                {
                    JSONObject jsonData = new JSONObject(response.text);
                    if (jsonData != null)
                    {
                        // Status 0 in result_packet means the receipt was accepted; which mode
                        // unlocks follows the product id the server returns, not the product the
                        // store passed in.
                        if (jsonData.HasField("result_packet") && jsonData["result_packet"]["status"].n == 0)
                        {
                            // success to verify a receipt
                            if (jsonData.HasField("product_id") && jsonData["product_id"].IsString)
                            {
                                string strProductID = jsonData["product_id"].str;
                                // An id matching none of the three theme products opens nothing
                                // but still saves and refreshes the lockers.
                                if (strProductID.CompareTo(Define.IAP_THEME_1) == 0)
                                {
                                    Static.s_isOpenMode1LastChapter = true;
                                }
                                else if (strProductID.CompareTo(Define.IAP_THEME_2) == 0)
                                {
                                    Static.s_isOpenMode2LastChapter = true;
                                }
                                else if (strProductID.CompareTo(Define.IAP_THEME_3) == 0)
                                {
                                    Static.s_isOpenMode3LastChapter = true;
                                }

                                Static.SaveUserData();

                                ObjectController.Instance.SetThemeLocker();
                            }
                        }
                    }
                }
                else
                {
                    // A null response unlocks nothing and is only logged.
                    Debug.LogError("Purchase verification request failed");
                }
            }, 10);
        }
    }
}
