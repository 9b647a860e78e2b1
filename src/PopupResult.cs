/*
 * Handles a cleared level. On Start it stops the music and plays the win effect. It then reports
 * any achievement for this chapter, mode and level, counts wins toward a one-time review prompt,
 * logs a clear event and updates the ad play counter shared with PopupFail. Back works as on the
 * fail popup, but Replay here never checks for an ad. Next checks the ad limit, loads the
 * following map from Resources and switches the board to Play; after level 100 it returns to the
 * chapter screen instead. OnShare captures the screen at frame end and hands it to native sharing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupResult : PopupClose {

	public Button m_btnBack;       //나가기 버튼
	public Button m_btnReplay;     //다시 시작.
	public Button m_btnNext;       //다음 레벨로
	public Text m_textLevel;       //레벨 텍스트.

	/// <summary>
	/// Set by OnShare and cleared when ScreenShot finishes, so repeated taps start only one
	/// capture.
	/// </summary>
	private bool m_isProcessing;     //공유 처리중 실행을 방지 하기 위해.

	private void Start( )
	{
		SoundManager.Instance.StopBg( );
		SoundManager.Instance.PlayFx( "WinFx" );	
        // Runs with the level just cleared, before Next can raise it.
        CheckAchievement( );

		//설정된 횟수만큼 성공시 리뷰 팝업 한번만 출력.
		int reviewPlayCount = DGSingleton<GameData>.Instance.ReviewPlayCount;
		// Each win adds one. Once the count reaches REVIEW_POPUP_PLAY_COUNT and no review has been
		// asked for, the popup is shown, IsReviewed is set and the count resets. If
		// ObjectController or its review popup is missing, nothing is marked and the check repeats
		// on the next win.
		reviewPlayCount++;
		DGSingleton<GameData>.Instance.ReviewPlayCount = reviewPlayCount;
		if ( DGSingleton<GameData>.Instance.ReviewPlayCount >= DGSingleton<Config>.Instance.REVIEW_POPUP_PLAY_COUNT && DGSingleton<GameData>.Instance.IsReviewed == false ) {
			if ( ObjectController.Instance != null && ObjectController.Instance.m_popupReview != null ) {
				DGSingleton<GameData>.Instance.IsReviewed = true;
                DGSingleton<GameData>.Instance.ReviewPlayCount = 0;
				ObjectController.Instance.m_popupReview.SetActive( true );
			}
		}

		//이벤트 로그------------------------------------------------------------------------
		if ( ObjectController.Instance != null ) {
			if ( Static.s_gameMode == GameMode.Normal ) {
				// Same label shape as the fail event but starting with Clear; chapter 1, level 45
				// gives "Clear 2_0045".
				ObjectController.Instance.LogEventGAv4ForLevel( "Normal Level", string.Format( "Clear {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );	
            } else if ( Static.s_gameMode == GameMode.DarkMode ) {
				ObjectController.Instance.LogEventGAv4ForLevel( "Dark Level", string.Format( "Clear {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );
            } else if ( Static.s_gameMode == GameMode.Time ) {
				ObjectController.Instance.LogEventGAv4ForLevel( "Time Level", string.Format( "Clear {0}_{1:0000}", ( Static.s_selectedChapter + 1 ), Static.s_selectdLevel ) );
            }
		}

		//애드몹------------------------------------------------------------------------
		int[] ARRAY_ADS_PLAY_COUNT_CHECK = new int[5] {
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_1, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_2,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_3, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_4,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_CHECK_5,
		};

		// Both tables are indexed by chapter, so Static.s_selectedChapter must be 0 to 4 or the
		// lookups throw.
		int[] ARRAY_ADS_PLAY_COUNT_LIMIT = new int[5] {
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_1, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_2,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_3, DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_4,
			DGSingleton<Config>.Instance.ADS_PLAY_COUNT_LIMIT_5,
		};

        // Same counter rule as the fail popup. From the check level on, each win adds one. Below
        // it, the counter sits at the limit minus one, clamped to 0, so Next shows no ad there.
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
			// Records whether ObjectController existed at click time, so the callback touches it
			// only in that case.
			bool isNotNullObject = false;
			if ( ObjectController.Instance != null ) {
				isNotNullObject = true;
				ObjectController.Instance.m_btnBackToLevel.SetActive( false );
				ObjectController.Instance.m_btnBackToChapter.SetActive( true );
			}
			// The popup hides only after the board reaches Ready and the tiles are reset.
			TileManager.Instance.OnReSwitch( (int)GameState.Ready, ( ) => {
				if ( isNotNullObject ) {
					ObjectController.Instance.m_mainTextLevelBg.SetActive( false );
				}
				TileManager.Instance.ResetTiles( );
				transform.parent.gameObject.SetActive( false );
			} );
		} );

		// Unlike Next, Replay does not check the ad counter before restarting.
		m_btnReplay.onClick.AddListener( ( ) => {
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

		m_btnNext.onClick.AddListener( ( ) => {
			// The map index packs chapter and level. Chapter 1 at level 7 gives 107, which is read
			// below as Maps/N_00107, or with D_ or T_ by mode. The level itself becomes the index,
			// before it is raised.
			int mapIndex = ( Static.s_selectedChapter * 100 ) + Static.s_selectdLevel;
			// Below level 100, Next loads the following map. At 100 it takes the same return path
			// as Back.
			if ( Static.s_selectdLevel < 100 ) {
				// An ad is shown only when ads were not bought and the counter has reached the
				// chapter limit. Chapter 0 shows an image interstitial and resets the counter;
				// other chapters show a video ad and keep the counter.
				if ( DGSingleton<GameData>.Instance.IsAdsFree == false && DGSingleton<GameData>.Instance.adPlayCount >= ARRAY_ADS_PLAY_COUNT_LIMIT[Static.s_selectedChapter] ) {
					if ( Static.s_selectedChapter == 0 ) {
						DGSingleton<GameData>.Instance.adPlayCount = 0;
						AdsManager.Instance.ShowImageInterstitial( );
					} else {
						AdsManager.Instance.ShowVideoAds( );
					}
					// Random.Range(0, 100) yields 0 to 99, so values under 20 give a 20% chance of
					// the no-ads popup.
					if ( Random.Range( 0, 100 ) < 20 && ObjectController.Instance != null && ObjectController.Instance.m_popupNoAds != null ) {
						ObjectController.Instance.m_popupNoAds.SetActive( true );
					}
				}
				TextAsset textAsset = null;
				if ( Static.s_gameMode == GameMode.Normal ) {
					textAsset = Resources.Load<TextAsset>( string.Format( "Maps/N_{0:00000}", mapIndex ) );
				} else if ( Static.s_gameMode == GameMode.DarkMode ) {
					textAsset = Resources.Load<TextAsset>( string.Format( "Maps/D_{0:00000}", mapIndex ) );
				} else if ( Static.s_gameMode == GameMode.Time ) {
					textAsset = Resources.Load<TextAsset>( string.Format( "Maps/T_{0:00000}", mapIndex ) );
				}

				// With no resource for this mode and index, or with empty text, the tap does
				// nothing and the popup stays open.
				if ( textAsset != null ) {
					string mapData = textAsset.text;
					if ( mapData != null && mapData.CompareTo( string.Empty ) != 0 ) {
						// The level is raised and the map loaded only inside the OnSwitch
						// callback, after the board has switched to Play.
						TileManager.Instance.OnSwitch( (int)GameState.Play, ( ) => {
							//레벨 증가.
							Static.s_selectdLevel += 1;
							//인게임 레벨 텍스트 변경.
							if ( ObjectController.Instance != null ) {
								// The label shows the new level, for example Lv.8 after clearing
								// 7.
								ObjectController.Instance.m_textLevel.text = string.Format( "Lv.{0}", Static.s_selectdLevel );
							}
							TileManager.Instance.LoadGameMap( new JSONObject( mapData ) );
							transform.parent.gameObject.SetActive( false );
						} );
					}
				}
			} else {
				// After level 100, Next leaves the level like Back does: the chapter button is
				// shown, the board is set to Ready and the tiles are reset.
				bool isNotNullObject = false;
				if ( ObjectController.Instance != null ) {
					isNotNullObject = true;
					ObjectController.Instance.m_btnBackToLevel.SetActive( false );
					ObjectController.Instance.m_btnBackToChapter.SetActive( true );
				}
				TileManager.Instance.OnReSwitch( (int)GameState.Ready, ( ) => {
					if ( isNotNullObject ) {
						ObjectController.Instance.m_mainTextLevelBg.SetActive( false );
					}
					TileManager.Instance.ResetTiles( );
					transform.parent.gameObject.SetActive( false );
				} );
			}
		} );
	}


	public void OnShare( )
	{
		// Ignores taps while a capture is still running.
		if ( m_isProcessing ) return;
		m_isProcessing = true;
		// The coroutine is started by name, so renaming ScreenShot breaks it without any compile
		// error.
		StartCoroutine( "ScreenShot" );
	}
	
	IEnumerator ScreenShot( )
	{
		// ReadPixels must run after the frame has been rendered, which WaitForEndOfFrame ensures.
		yield return new WaitForEndOfFrame();
		
		// The texture matches the screen size, in RGB24 without alpha, with mipmaps enabled.
		Texture2D screenTexture = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, true );
		screenTexture.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0 );
		// Apply uploads the read pixels before the texture is shared.
		screenTexture.Apply( );

		// The captured screen is passed with a fixed message to native sharing, and the texture is
		// destroyed as soon as that call returns.
		DGSingleton<DGNative>.Instance.ShareImageNative( "Down Link : http://onelink.to/mazecat", screenTexture );
		Destroy( screenTexture );
		
		// Clearing the flag lets OnShare start another capture.
		m_isProcessing = false;
	}

    private void CheckAchievement( )
    {
        string achievement_name = string.Empty;
        // Chapter 0 rewards levels 1, 5, 10, 50 and 100 in each mode.
        if (Static.s_selectedChapter == 0)
        {
            if (Static.s_gameMode == GameMode.Normal)
            {
                if( Static.s_selectdLevel == 1 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL1_1;
                }
                else if( Static.s_selectdLevel == 5 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL1_2;
                }
                else if( Static.s_selectdLevel == 10 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL1_3;
                }
                else if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL1_4;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL1_5;
                }
            }
            else if (Static.s_gameMode == GameMode.DarkMode)
            {
                if( Static.s_selectdLevel == 1 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK1_1;
                }
                else if( Static.s_selectdLevel == 5 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK1_2;
                }
                else if( Static.s_selectdLevel == 10 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK1_3;
                }
                else if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK1_4;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK1_5;
                }
            }
            else if (Static.s_gameMode == GameMode.Time)
            {
                if( Static.s_selectdLevel == 1 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME1_1;
                }
                else if( Static.s_selectdLevel == 5 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME1_2;
                }
                else if( Static.s_selectdLevel == 10 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME1_3;
                }
                else if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME1_4;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME1_5;
                }
            }
        }
        else if (Static.s_selectedChapter == 1)
        {
            // Chapters 1 to 4 share one shape: level 50 maps to the _1 achievement and level 100
            // to _2, in each mode.
            if (Static.s_gameMode == GameMode.Normal)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL2_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL2_2;
                }
            }
            else if (Static.s_gameMode == GameMode.DarkMode)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK2_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK2_2;
                }
            }
            else if (Static.s_gameMode == GameMode.Time)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME2_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME2_2;
                }
            }
        }
        else if (Static.s_selectedChapter == 2)
        {
            if (Static.s_gameMode == GameMode.Normal)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL3_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL3_2;
                }
            }
            else if (Static.s_gameMode == GameMode.DarkMode)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK3_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK3_2;
                }
            }
            else if (Static.s_gameMode == GameMode.Time)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME3_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME3_2;
                }
            }
        }
        else if (Static.s_selectedChapter == 3)
        {
            if (Static.s_gameMode == GameMode.Normal)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL4_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL4_2;
                }
            }
            else if (Static.s_gameMode == GameMode.DarkMode)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK4_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK4_2;
                }
            }
            else if (Static.s_gameMode == GameMode.Time)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME4_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME4_2;
                }
            }
        }
        else if (Static.s_selectedChapter == 4)
        {
            if (Static.s_gameMode == GameMode.Normal)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL5_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_NORMAL5_2;
                }
            }
            else if (Static.s_gameMode == GameMode.DarkMode)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK5_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_DARK5_2;
                }
            }
            else if (Static.s_gameMode == GameMode.Time)
            {
                if( Static.s_selectdLevel == 50 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME5_1;
                }
                else if( Static.s_selectdLevel == 100 )
                {
                    achievement_name = Define.ACHIEVEMENT_TIME5_2;
                }
            }
        }

        // Only a matched milestone reaches ProgressAchievement. Any other chapter, mode or level
        // leaves achievement_name empty and skips the call.
        if (achievement_name.CompareTo(string.Empty) != 0)
        {
            DGSingleton<GameCenterManager>.Instance.ProgressAchievement(achievement_name);
        }
    }

}
