/*
 * Handles a lost level. On Start it stops the background music, plays the fail effect, logs a fail
 * event for the current game mode and updates the ad play counter in GameData. It then wires two
 * buttons. Back switches the board to Ready and resets the tiles to leave the level. Replay may
 * show an ad, restarts the mode's music and calls GameManager.Replay. PopupResult updates
 * adPlayCount under the same rules, so both popups share one counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFail : PopupClose {

	public Button m_btnBack;       //나가기 버튼
	public Button m_btnReplay;     //다시 시작.
	public Text   m_textLevel;     //레벨 텍스트.

	private void Start( )
	{
		SoundManager.Instance.StopBg( );
		SoundManager.Instance.PlayFx( "FailFx" );

		//이벤트 로그------------------------------------------------------------------------
		if ( ObjectController.Instance != null ) {
			if ( Static.s_gameMode == GameMode.Normal ) {
				// The label is the chapter plus one, then the level padded to four digits; chapter
				// 0, level 7 gives "Fail 1_0007". Any mode other than these three logs nothing.
				ObjectController.Instance.LogEventGAv4ForLevel( "Normal Level", string.Format( "Fail {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );	
            } else if ( Static.s_gameMode == GameMode.DarkMode ) {
				ObjectController.Instance.LogEventGAv4ForLevel( "Dark Level", string.Format( "Fail {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );
            } else if ( Static.s_gameMode == GameMode.Time ) {
				ObjectController.Instance.LogEventGAv4ForLevel( "Time Level", string.Format( "Fail {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );
            }
		}
		//애드몹------------------------------------------------------------------------
		int[] ARRAY_ADS_PLAY_COUNT_CHECK = new int[5] {
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_1, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_2,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_3, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_4,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_5,
		};

		// Both tables are indexed by Static.s_selectedChapter, so the chapter must be 0 to 4 or
		// the lookups below throw.
		int[] ARRAY_ADS_PLAY_COUNT_LIMIT = new int[5] {
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_1, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_2,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_3, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_4,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_5,
		};

        // From the chapter's check level on, each fail adds one to the counter. Below it, the
        // counter is parked at the limit minus one, clamped to 0, so it stays under the limit and
        // Replay shows no ad. With check 10 and limit 3, failing level 5 sets 2 and shows no ad;
        // failing level 10 afterwards makes 3, so the next Replay shows an ad.
        if (Static.s_selectdLevel >= ARRAY_ADS_PLAY_COUNT_CHECK[Static.s_selectedChapter])
        {
            DGSingleton<GameData>.Instance.adPlayCount += 1;
        }
        else
        {
            DGSingleton<GameData>.Instance.adPlayCount = ARRAY_ADS_PLAY_COUNT_LIMIT[Static.s_selectedChapter] - 1;
            if (DGSingleton<GameData>.Instance.adPlayCount <= 0)
            {
                DGSingleton<GameData>.Instance.adPlayCount = 0;
            }
        }

		//버튼 이벤트------------------------------------------------------------------------
		m_btnBack.onClick.AddListener( ( ) => {
			// Records whether ObjectController existed at click time, so the later callback
			// touches it only in that case.
			bool isNotNullObject = false;
			if ( ObjectController.Instance != null ) {
				isNotNullObject = true;
				ObjectController.Instance.m_btnBackToLevel.SetActive( false );
				ObjectController.Instance.m_btnBackToChapter.SetActive( true );
			}
			// The popup's parent is hidden only inside the callback, after OnReSwitch to Ready
			// completes and ResetTiles has run.
			TileManager.Instance.OnReSwitch( (int)GameState.Ready, ( ) => {
				if ( isNotNullObject ) {
					ObjectController.Instance.m_mainTextLevelBg.SetActive( false );
				}
				TileManager.Instance.ResetTiles( );
				transform.parent.gameObject.SetActive( false );
			} );
		} );

		m_btnReplay.onClick.AddListener( ( ) => {
			// An ad is shown only when ads were not bought and the counter has reached the chapter
			// limit. Chapter 0 shows an image interstitial and resets the counter to 0. Other
			// chapters show a video ad and leave the counter as it is.
			if ( DGSingleton<GameData>.Instance.IsAdsFree == false && DGSingleton<GameData>.Instance.adPlayCount >= ARRAY_ADS_PLAY_COUNT_LIMIT[Static.s_selectedChapter] ) {
				if ( Static.s_selectedChapter == 0 ) {
					DGSingleton<GameData>.Instance.adPlayCount = 0;
					AdsManager.Instance.ShowImageInterstitial( );
				} else {
					AdsManager.Instance.ShowVideoAds( );
				}
				// With ints, Random.Range excludes 100, so 20 of the 100 possible values offer the
				// no-ads popup: a 20% chance.
				if ( Random.Range( 0, 100 ) < 20 && ObjectController.Instance != null && ObjectController.Instance.m_popupNoAds != null ) {
					ObjectController.Instance.m_popupNoAds.SetActive( true );
				}
			}
			// Restarts the mode's music, which Start stopped, before the replay begins.
			if ( Static.s_gameMode == GameMode.Normal ) {
				SoundManager.Instance.PlayBg( "NormalBg" );
            } else if ( Static.s_gameMode == GameMode.DarkMode ) {
				SoundManager.Instance.PlayBg( "DarkBg" );
            } else if ( Static.s_gameMode == GameMode.Time ) {
				SoundManager.Instance.PlayBg( "TimeBg" );
            }
			GameManager.Instance.Replay( );
			transform.parent.gameObject.SetActive( false );
		} );
	}

}
