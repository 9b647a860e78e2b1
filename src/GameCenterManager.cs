/*
 * Signs the player in to Google Play Games through Unity's Social API, opens the leaderboard and
 * achievement screens, and reports achievements. Start activates the Play Games platform as the
 * active Social implementation. It then attempts sign-in only when the GameCenterFail preference
 * is 0; a failed attempt stores 1, which stops the automatic attempt on later launches. The show
 * methods sign in on demand and reset the flag on success, so the next launch tries automatically
 * again.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameCenterManager : DGSingleton<GameCenterManager>
{
		void Start ()
		{
				PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ().Build ();
				PlayGamesPlatform.InitializeInstance (config);
				PlayGamesPlatform.Activate ();

				if (PlayerPrefs.GetInt ("GameCenterFail", 0) == 0) {
						Social.localUser.Authenticate ((bool success) => {
								if (success) {
										PlayerPrefs.SetInt ("GameCenterFail", 0);
								} else {
										PlayerPrefs.SetInt ("GameCenterFail", 1);
								}
						});					
				}	
		}

		public void Init ()
		{
		}

		public void ShowLeaderBoard ()
		{
				if (Social.localUser.authenticated) {
						Social.ShowLeaderboardUI ();
				} else {
						Debug.Log ("Social not authenticated");
						Social.localUser.Authenticate((bool success) => {
								if (success)
								{
										PlayerPrefs.SetInt ("GameCenterFail", 0);
										Debug.Log ("Authenticated, checking achievements");
										Social.ShowLeaderboardUI ();
								}
								else
								{
										Debug.Log ("Failed to authenticate");
								}
						});
				}	
		}

		public void ShowAchieveMent ()
		{
				if (Social.localUser.authenticated) {
						Social.ShowAchievementsUI ();
				} else {
						Social.localUser.Authenticate((bool success) => {
								if (success)
								{
										PlayerPrefs.SetInt ("GameCenterFail", 0);
										Social.ShowAchievementsUI ();
								}
								else
								{
										Debug.Log ("Failed to authenticate");
								}
						});
				}	
		}

		public void ProgressAchievement(string achievementId)
		{
				// When the player is not signed in, the report is dropped; nothing here keeps it
				// for a later attempt.
				if (Social.localUser.authenticated)
				{
						// Progress 100.0 unlocks the achievement outright; the callback's result
						// is ignored.
						Social.ReportProgress(achievementId, 100.0, (bool success) =>
						{

						});
					
				}	
		}
}
