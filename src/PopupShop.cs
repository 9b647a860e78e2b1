using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;

public class PopupShop : PopupClose {

	public static bool isActive = false;

	public GameObject m_btnRestore;
	public GameObject m_btnNoAds;

	// Use this for initialization
	public void Start () {
	
		if (m_btnRestore != null)
		{
			#if UNITY_ANDROID
			m_btnRestore.SetActive(false);
			#else
			m_btnRestore.SetActive(true);
			#endif
		}

		if (DGSingleton<GameData>.Instance.IsAdsFree && m_btnNoAds != null)
		{
			m_btnNoAds.SetActive(false);
		}

	}

	void OnEnable()
	{
		isActive = true;
	}

	void OnDisable()
	{
		isActive = false;
	}

	public void OnClickHint50()
	{
		DGSingleton<Indicator>.Instance.Show (true);
		DGSingleton<StoreManager>.Instance.PerformIAP (Define.IAP_HINT_50, OnPurchasePerformed);
	}

	public void OnClickHint20()
	{
		DGSingleton<Indicator>.Instance.Show(true);
		DGSingleton<StoreManager>.Instance.PerformIAP (Define.IAP_HINT_20, OnPurchasePerformed);
	}

	public void OnClickHint5()
	{
		DGSingleton<Indicator>.Instance.Show(true);
		DGSingleton<StoreManager>.Instance.PerformIAP (Define.IAP_HINT_5, OnPurchasePerformed);
	}

	public void OnClickHint2()
	{
		DGSingleton<Indicator>.Instance.Show(true);
		DGSingleton<StoreManager>.Instance.PerformIAP (Define.IAP_HINT_2, OnPurchasePerformed);
	}

	public void OnClickAdsFree()
	{
		DGSingleton<Indicator>.Instance.Show(true);
		DGSingleton<StoreManager>.Instance.PerformIAP (Define.IAP_ADS_FREE, OnPurchasePerformed);

		if (SystemInfo.deviceUniqueIdentifier.CompareTo ("00000000000000000000000000000000") == 0 && DGSingleton<StoreManager>.Instance.iapController != null)
		{
			Product adsFreeProduct = DGSingleton<StoreManager>.Instance.iapController.products.WithID (Define.IAP_ADS_FREE);

			if (adsFreeProduct != null && adsFreeProduct.hasReceipt && DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt (adsFreeProduct))
			{
				DGSingleton<GameData>.Instance.IsAdsFree = true;
				m_btnNoAds.SetActive(false);
			}
		}
	}

	public void OnClickRestore()
	{
		DGSingleton<Indicator>.Instance.Show(true);
		DGSingleton<StoreManager>.Instance.RestoreIAP (OnPurchaseRestored);
	}

	private void OnPurchaseRestored(bool isSuccess, JSONObject receipt, Product product)
	{
		DGSingleton<Indicator>.Instance.Hide();

		if (isSuccess)
		{
			if (product.definition.storeSpecificId.CompareTo (Define.IAP_ADS_FREE) == 0)
			{
				DGSingleton<GameData>.Instance.IsAdsFree = true;

				if (m_btnNoAds != null)
				{
					m_btnNoAds.SetActive(false);
				}
				
			} else if (product.definition.storeSpecificId.CompareTo (Define.IAP_THEME_1) == 0)
			{
				Static.s_isOpenMode1LastChapter = true;
				Static.SaveUserData();
				
			} else if (product.definition.storeSpecificId.CompareTo (Define.IAP_THEME_2) == 0)
			{
				Static.s_isOpenMode2LastChapter = true;
				Static.SaveUserData();
				
			} else if (product.definition.storeSpecificId.CompareTo (Define.IAP_THEME_3) == 0)
			{
				Static.s_isOpenMode3LastChapter = true;
				Static.SaveUserData();
				
			}
			
			
			ObjectController.Instance.SetThemeLocker ();
		
		}

	}

    private void OnPurchasePerformed(bool isSuccess, JSONObject receipt, Product product)
    {
        DGSingleton<Indicator>.Instance.Hide();

        if (isSuccess)
        {
            DGSingleton<Indicator>.Instance.Show(true);

            //서버로 구매 영수증 전송
            var param = new JSONObject(JSONObject.Type.OBJECT);
            string url = string.Format("{0}/purchase/cash", Define.ServerUrl);
            param.AddField("receipt", receipt);
            param.AddField("bundle_id", Application.identifier);
            param.AddField("device_id", SystemInfo.deviceUniqueIdentifier.Replace("-", string.Empty).ToLower());
            param.AddField("app_version", Application.version);

            WWWForm form = new WWWForm();
            form.AddField("params", DGCipher.EncryptParam(param.Print(false)));

            DGSingleton<DGWWW>.Instance.POST(url, form, delegate (WWW response) {

                DGSingleton<Indicator>.Instance.Hide();

                if (response != null)
                {
                    JSONObject jsonObj = new JSONObject(response.text);
                    if (jsonObj != null && jsonObj.HasField("result_packet"))
                    {
                        if (jsonObj["result_packet"]["status"].n == 0f)
                        {
                            if (jsonObj.HasField("product_id") && jsonObj["product_id"].IsString)
                            {
                                string productId = jsonObj["product_id"].str;

                                if (productId.CompareTo(Define.IAP_HINT_50) == 0)
                                {
                                    Static.s_hintCount += 800;

                                }
                                else if (productId.CompareTo(Define.IAP_HINT_20) == 0)
                                {
                                    Static.s_hintCount += 300;

                                }
                                else if (productId.CompareTo(Define.IAP_HINT_5) == 0)
                                {
                                    Static.s_hintCount += 60;

                                }
                                else if (productId.CompareTo(Define.IAP_HINT_2) == 0)
                                {
                                    Static.s_hintCount += 20;

                                }
                                else if (productId.CompareTo(Define.IAP_ADS_FREE) == 0)
                                {
                                    DGSingleton<GameData>.Instance.IsAdsFree = true;
                                    m_btnNoAds.SetActive(false);

                                }
                                else if (productId.CompareTo(Define.IAP_THEME_1) == 0)
                                {
                                    Static.s_isOpenMode1LastChapter = true;
                                }
                                else if (productId.CompareTo(Define.IAP_THEME_2) == 0)
                                {
                                    Static.s_isOpenMode2LastChapter = true;
                                }
                                else if (productId.CompareTo(Define.IAP_THEME_3) == 0)
                                {
                                    Static.s_isOpenMode3LastChapter = true;
                                }

                                Static.SaveUserData();
                                ObjectController.Instance.SetThemeLocker();
                                ObjectController.Instance.SetHintText();
                            }
                        }
                    }

                }
                else
                {
                    Debug.LogError("purchase request failed: no response");
                }
            }, 10.0f);

        }
    }
}
