/*
 * Holds tunable ad and review-prompt thresholds with built-in defaults, and overwrites them
 * whenever Unity Remote Settings reports an update. Awake subscribes OnUpdated to
 * RemoteSettings.Updated. Each time that event fires, every field is reread using its own name as
 * the key. Until the first update arrives, the field initializers are the values other classes see
 * through the singleton instance. GameData is one such reader: it compares its stored review flag
 * against REVIEW_POPUP_ID.
 */
using UnityEngine;

public class Config : DGSingleton<Config>
{
		public int ADS_PLAY_COUNT_LIMIT = 3;
		public int ADS_PLAY_COUNT_LIMIT_1 = 3;
		public int ADS_PLAY_COUNT_LIMIT_2 = 3;
		public int ADS_PLAY_COUNT_LIMIT_3 = 3;
		public int ADS_PLAY_COUNT_LIMIT_4 = 3;
		public int ADS_PLAY_COUNT_LIMIT_5 = 3;

		/// <summary>
		/// The five check fields have no initializer, so they stay at zero until a remote update
		/// supplies values.
		/// </summary>
		public int ADS_PLAY_COUNT_CHECK_1;
		public int ADS_PLAY_COUNT_CHECK_2;
		public int ADS_PLAY_COUNT_CHECK_3;
		public int ADS_PLAY_COUNT_CHECK_4;
		public int ADS_PLAY_COUNT_CHECK_5;

		public bool ADS_SHOW_FIRST;
		public int ADS_PAUSE_TIME = 30;

		public int REVIEW_POPUP_PLAY_COUNT = 20;
		public int REVIEW_POPUP_ID = 1;


		public override void Awake ()
		{
				base.Awake ();

				RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler (OnUpdated);
		}

		public void Init ()
		{
		}

		void OnUpdated ()
		{
				// The current field is passed as the fallback, so a key missing from the remote
				// set keeps the last known value instead of resetting it.
				ADS_PLAY_COUNT_LIMIT = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT", ADS_PLAY_COUNT_LIMIT);
				ADS_PLAY_COUNT_LIMIT_1 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT_1", ADS_PLAY_COUNT_LIMIT_1);
				ADS_PLAY_COUNT_LIMIT_2 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT_2", ADS_PLAY_COUNT_LIMIT_2);
				ADS_PLAY_COUNT_LIMIT_3 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT_3", ADS_PLAY_COUNT_LIMIT_3);
				ADS_PLAY_COUNT_LIMIT_4 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT_4", ADS_PLAY_COUNT_LIMIT_4);
				ADS_PLAY_COUNT_LIMIT_5 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_LIMIT_5", ADS_PLAY_COUNT_LIMIT_5);

				ADS_PLAY_COUNT_CHECK_1 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_CHECK_1", ADS_PLAY_COUNT_CHECK_1);
				ADS_PLAY_COUNT_CHECK_2 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_CHECK_2", ADS_PLAY_COUNT_CHECK_2);
				ADS_PLAY_COUNT_CHECK_3 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_CHECK_3", ADS_PLAY_COUNT_CHECK_3);
				ADS_PLAY_COUNT_CHECK_4 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_CHECK_4", ADS_PLAY_COUNT_CHECK_4);
				ADS_PLAY_COUNT_CHECK_5 = RemoteSettings.GetInt ("ADS_PLAY_COUNT_CHECK_5", ADS_PLAY_COUNT_CHECK_5);

				ADS_SHOW_FIRST = RemoteSettings.GetBool ("ADS_SHOW_FIRST", ADS_SHOW_FIRST);
				ADS_PAUSE_TIME = RemoteSettings.GetInt ("ADS_PAUSE_TIME", ADS_PAUSE_TIME);

				REVIEW_POPUP_PLAY_COUNT = RemoteSettings.GetInt ("REVIEW_POPUP_PLAY_COUNT", REVIEW_POPUP_PLAY_COUNT);
				REVIEW_POPUP_ID = RemoteSettings.GetInt ("REVIEW_POPUP_ID", REVIEW_POPUP_ID);
		}
}
