/*
 * Buys the ads-free product. OnClickAdsFree shows the indicator and starts the purchase with
 * OnPurchasePerformed as its callback. On success the callback sends the receipt to the game
 * server, and GameData.IsAdsFree is set only after the server confirms the ads-free product id.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class PopupNoAds : PopupClose {

	private const string DEVELOPER_DEVICE_UUID = "DEVELOPER_DEVICE_ID_PLACEHOLDER";

	//광고제거 구매.
	public void OnClickAdsFree( )
	{
		DGSingleton<Indicator>.Instance.Show( true );
        DGSingleton<StoreManager>.Instance.PerformIAP( Define.IAP_ADS_FREE, OnPurchasePerformed );

        //개발자 기기에서 구매 됐는지 체크.
        if ( SystemInfo.deviceUniqueIdentifier.CompareTo( DEVELOPER_DEVICE_UUID ) == 0 && DGSingleton<StoreManager>.Instance.iapController != null ) {
			Product product = DGSingleton<StoreManager>.Instance.iapController.products.WithID( Define.IAP_ADS_FREE );
			//구매된 아이템 상태 체크.
			if ( product != null && product.hasReceipt ) {
				//영수증 검증 성공시.
				if ( DGSingleton<StoreManager>.Instance.ValidatePurchaseReceipt( product ) ) {
					DGSingleton<GameData>.Instance.IsAdsFree = true;
				}
			}
		}
	}

    //구매 이벤트 핸들러.
    private void OnPurchasePerformed( bool isSuccess, JSONObject receipt, Product purchasedProduct )
    {
		// On failure only the indicator is hidden, and the popup stays open.
		DGSingleton<Indicator>.Instance.Hide( );
		// 구매성공
		if ( isSuccess ) {
			DGSingleton<Indicator>.Instance.Show( true );
			JSONObject jsonObject = new JSONObject( JSONObject.Type.OBJECT );
			string url = string.Format( "{0}/purchase/cash", Define.ServerUrl );
			jsonObject.AddField( "receipt", receipt );
			jsonObject.AddField( "bundle_id", Application.identifier );
			// The device id is sent without hyphens and in lower case.
			jsonObject.AddField( "device_id", SystemInfo.deviceUniqueIdentifier.Replace( "-", string.Empty).ToLower( ) );
			jsonObject.AddField( "app_version", Application.version );
			WWWForm form = new WWWForm( );
			form.AddField( "params", DGCipher.EncryptParam( jsonObject.Print( false ) ) );
			DGSingleton<DGWWW>.Instance.POST( url, form, ( response ) => {
				DGSingleton<Indicator>.Instance.Hide( );
				if ( response != null ) {
					JSONObject result = new JSONObject( response.text );
					// User data is saved whenever a product id string comes back, even if it does
					// not match.
					if ( result != null && result.HasField( "result_packet" ) && result["result_packet"]["status"].n == 0 ) {
						if ( result.HasField( "product_id" ) && result["product_id"].IsString ) {
							string productID = result["product_id"].str;
							if ( productID.CompareTo( Define.IAP_ADS_FREE ) == 0 ) {
								DGSingleton<GameData>.Instance.IsAdsFree = true;
							}
							Static.SaveUserData( );
						}
					}
				} else {
					Debug.LogError( "Purchase request failed: no response." );
				}
			} );
			// The popup closes as soon as the request is sent, before the reply.
			Close( );
		}
    }

}
