/*
 * Keeps player settings and progress flags in PlayerPrefs behind boolean and integer properties,
 * plus three plain counters held only in memory. Each getter reads its key with a default and
 * compares the result to a marker value, so a missing key yields the default. Every setter except
 * IsNotificationOn calls PlayerPrefs.Save right away. IsAdsFree also removes the AdsManager
 * banner, and IsReviewed ties its stored marker to Config.REVIEW_POPUP_ID.
 */
using UnityEngine;

public class GameData : DGSingleton<GameData>
{
		/// <summary>
		/// These fields are not persisted: they start from their initializers whenever this
		/// component is created.
		/// </summary>
		public int adPlayCount = 0;
		public int playCount = 0;

		public bool didFirstAdsPlay = false;

		public override void Awake ()
		{
				base.Awake ();
		}

		public bool IsNotificationOn {
				get { return PlayerPrefs.GetInt ("isNotificationOn", 0) == 1; }
				// This setter does not call PlayerPrefs.Save, so the change is written only when
				// something else saves or Unity flushes preferences on a normal quit.
				set { if (value) { PlayerPrefs.SetInt ("isNotificationOn", 1); } else { PlayerPrefs.SetInt ("isNotificationOn", 0); } }
		}


		public bool IsAdsFree {
				// Only the exact value 123 reads as ad-free; a missing key (0), the 18 written
				// when clearing, or any other number reads as false.
				get { return PlayerPrefs.GetInt ("AdsFree", 0) == 123; }
				set { if (value) {
								PlayerPrefs.SetInt ("AdsFree", 123);

								// The null check lets ad-free be granted when no AdsManager
								// exists; the banner is then not touched here.
								if (AdsManager.Instance != null) {
										AdsManager.Instance.DestroyBanner ();
								}
						} else {
								PlayerPrefs.SetInt ("AdsFree", 18);
						}
						PlayerPrefs.Save ();

				}
		}

		public bool IsSound {
				// Sound, effects and footprints default to on (a missing key reads as 1); the
				// joypad and tutorial flags default to off.
				get { return PlayerPrefs.GetInt ("IsSound", 1) == 1; }
				set { if (value) {
								PlayerPrefs.SetInt ("IsSound", 1);
						} else {
								PlayerPrefs.SetInt ("IsSound", 0);
						}
						PlayerPrefs.Save ();
				}
		}

		public bool IsEffect {
				get { return PlayerPrefs.GetInt ("IsEffect", 1) == 1; }
				set { if (value) {
								PlayerPrefs.SetInt ("IsEffect", 1);
						} else {
								PlayerPrefs.SetInt ("IsEffect", 0);
						}
						PlayerPrefs.Save ();
				}
		}

		public bool IsJoyPad {
				get { return PlayerPrefs.GetInt ("IsJoyPad", 0) == 1; }
				set { if (value) {
								PlayerPrefs.SetInt ("IsJoyPad", 1);
						} else {
								PlayerPrefs.SetInt ("IsJoyPad", 0);
						}
						PlayerPrefs.Save ();
				}
		}

		public bool IsFootPrint {
				get { return PlayerPrefs.GetInt ("IsFootPrint", 1) == 1; }
				set { if (value) {
								PlayerPrefs.SetInt ("IsFootPrint", 1);
						} else {
								PlayerPrefs.SetInt ("IsFootPrint", 0);
						}
						PlayerPrefs.Save ();
				}
		}

		public bool IsFirstTime {
				// This defaults to true, so a fresh install counts as first time until something
				// sets it to false.
				get { return PlayerPrefs.GetInt ("IsFirstTime", 1) == 1; }
				set { if (value) { PlayerPrefs.SetInt ("IsFirstTime", 1); } else { PlayerPrefs.SetInt ("IsFirstTime", 0); }
						PlayerPrefs.Save ();
				}
		}

		public bool IsDoneTutorial1 {
				get { return PlayerPrefs.GetInt ("IsDoneTutorial1", 0) == 1; }
				set { if (value) { PlayerPrefs.SetInt ("IsDoneTutorial1", 1); } else { PlayerPrefs.SetInt ("IsDoneTutorial1", 0); }
						PlayerPrefs.Save ();
				}
		}

		public bool IsDoneTutorial2 {
				get { return PlayerPrefs.GetInt ("IsDoneTutorial2", 0) == 1; }
				set { if (value) { PlayerPrefs.SetInt ("IsDoneTutorial2", 1); } else { PlayerPrefs.SetInt ("IsDoneTutorial2", 0); }
						PlayerPrefs.Save ();
				}
		}
		public bool IsReviewed {
				// The stored value is compared with the current REVIEW_POPUP_ID. If that ID is
				// raised remotely from 1 to 2, a player who stored 1 reads as not reviewed again.
				get { return PlayerPrefs.GetInt ("IsReviewed", 0) == DGSingleton<Config>.Instance.REVIEW_POPUP_ID; }
				set {
						if (value) {
								PlayerPrefs.SetInt ("IsReviewed", DGSingleton<Config>.Instance.REVIEW_POPUP_ID);
						} else {
								PlayerPrefs.SetInt ("IsReviewed", 0);
						}

						PlayerPrefs.Save ();
				}
		}

		public int ReviewPlayCount {
				// This is a raw counter with no bounds check; the setter saves immediately.
				get { return PlayerPrefs.GetInt ("ReviewPlayCount", 0); }
				set { PlayerPrefs.SetInt ("ReviewPlayCount", value); PlayerPrefs.Save (); }
		}
}
