/*
 * The review button logs an analytics event when ObjectController exists, opens Define.ReviewUrl,
 * then closes the popup.
 */
using UnityEngine;

public class PopupReview : PopupClose {

    public void OnGoToReview( )
    {
        //리뷰평가로 이동버튼.
		if ( ObjectController.Instance != null ) {
			ObjectController.Instance.LogEventGAv4ForButton( "Review", "Go to Review" );
		}
        Application.OpenURL( Define.ReviewUrl );
        Close( );
    }

}
