/*
 * Grants one hint from a bonus popup and logs which kind of bonus it was. For the daily bonus it
 * sets the next claim time a day ahead, then saves and closes.
 */
using UnityEngine;

public class PopupBonus : PopupClose
{
		public bool m_isDailyBonus;

		public void OnGetBonus ()
		{
				if (ObjectController.Instance != null) {
						if (m_isDailyBonus) {
								ObjectController.Instance.LogEventGAv4ForButton ("Daily Bonus", "Got Bonus");
						} else {
								ObjectController.Instance.LogEventGAv4ForButton ("Chapter Ads", "Got Bonus");
						}
				}

				Static.s_hintCount++;
				if (ObjectController.Instance != null) {
						ObjectController.Instance.SetHintText ();
				}

				if (m_isDailyBonus) {
						// 3600 * 24 = 86400 is added to NowTime, and the sum is stored as a
						// decimal string.
						long nextTime = Static.NowTime () + 3600 * 24;
						Static.s_dailyBonusTime = string.Format ("{0}", nextTime);			
				}

				Static.SaveUserData ();

				Close ();
		}
}
