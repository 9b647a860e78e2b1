/// <summary>
/// Gathers the app-wide constant strings in one static class: the display title, server and contact
/// endpoints, keys and IDs handed to the ad, push, billing and Google Play services, in-app product
/// identifiers, and leaderboard and achievement IDs. NotificationManager passes OneSignalID and
/// GoogleProjectID to OneSignal at startup. The fields are static but not readonly, so any code can
/// reassign them at run time, and every later reader sees the new value.
/// </summary>
public class Define
{
		public static string GameTitle = "MAZE CAT : ROOKIE";

		/// <summary>
		/// PromoUrl ends with a slash and ServerUrl does not, so code that joins relative paths
		/// onto them must treat the two differently.
		/// </summary>
		public static string ServerUrl = "https://game-server.example";
		public static string PromoUrl = "https://promo-assets.example/";
		public static string SupportEmail = "support@studio.example";


		/// <summary>
		/// GoogleProjectID is handed to OneSignal.StartInit together with OneSignalID in
		/// NotificationManager.Start.
		/// </summary>
		public static string GooglePubkey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		public static string GoogleProjectID = "YOUR_GOOGLE_PROJECT_ID";

		public static string OneSignalID = "YOUR_ONESIGNAL_APP_ID";

		/// <summary>
		/// The market: scheme makes Android open the listing in the installed store app rather than
		/// in a browser.
		/// </summary>
		public static string ReviewUrl = "market://details?id=com.studio.aos.maze";

		public static string AdMobBannerKey = "YOUR_ADMOB_BANNER_UNIT_ID";
		public static string AdMobInterstitialKey = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";

		public static string IRON_SRC_KEY = "YOUR_IRONSOURCE_APP_KEY";

		/// <summary>
		/// These must match the product identifiers registered in the store exactly, or lookups and
		/// purchases for that product fail.
		/// </summary>
		public static string IAP_THEME_1 = "com.ixrera.iap.maze.theme1";
		public static string IAP_THEME_2 = "com.ixrera.iap.maze.theme2";
		public static string IAP_THEME_3 = "com.ixrera.iap.maze.theme3";

		/// <summary>
		/// Owning this product is recorded locally by GameData.IsAdsFree, not derived from this ID
		/// at run time.
		/// </summary>
		public static string IAP_ADS_FREE = "com.ixrera.iap.maze.adfree";

		/// <summary>
		/// The amount in each name runs opposite to the ID suffix order: IAP_HINT_50 maps to
		/// hint01, and IAP_HINT_2 maps to hint04.
		/// </summary>
		public static string IAP_HINT_50 = "com.ixrera.iap.maze.hint01";
		public static string IAP_HINT_20 = "com.ixrera.iap.maze.hint02";
		public static string IAP_HINT_5 = "com.ixrera.iap.maze.hint03";
		public static string IAP_HINT_2 = "com.ixrera.iap.maze.hint04";

		/// <summary>
		/// GameCenterManager.ShowLeaderBoard opens the general leaderboard UI without passing this
		/// ID, so this board is not selected there.
		/// </summary>
		public static string LEADER_BOARD_LEVEL = "YOUR_LEADERBOARD_LEVEL_ID";

		/// <summary>
		/// Achievement IDs are grouped by mode name and tier: tier one of each mode has five
		/// entries, and tiers two to five have two each. Any of them can go to
		/// GameCenterManager.ProgressAchievement, which reports it at full progress.
		/// </summary>
		public static string ACHIEVEMENT_NORMAL1_1 = "YOUR_ACHIEVEMENT_NORMAL1_1_ID";
		public static string ACHIEVEMENT_NORMAL1_2 = "YOUR_ACHIEVEMENT_NORMAL1_2_ID";
		public static string ACHIEVEMENT_NORMAL1_3 = "YOUR_ACHIEVEMENT_NORMAL1_3_ID";
		public static string ACHIEVEMENT_NORMAL1_4 = "YOUR_ACHIEVEMENT_NORMAL1_4_ID";
		public static string ACHIEVEMENT_NORMAL1_5 = "YOUR_ACHIEVEMENT_NORMAL1_5_ID";

		public static string ACHIEVEMENT_NORMAL2_1 = "YOUR_ACHIEVEMENT_NORMAL2_1_ID";
		public static string ACHIEVEMENT_NORMAL2_2 = "YOUR_ACHIEVEMENT_NORMAL2_2_ID";

		public static string ACHIEVEMENT_NORMAL3_1 = "YOUR_ACHIEVEMENT_NORMAL3_1_ID";
		public static string ACHIEVEMENT_NORMAL3_2 = "YOUR_ACHIEVEMENT_NORMAL3_2_ID";

		public static string ACHIEVEMENT_NORMAL4_1 = "YOUR_ACHIEVEMENT_NORMAL4_1_ID";
		public static string ACHIEVEMENT_NORMAL4_2 = "YOUR_ACHIEVEMENT_NORMAL4_2_ID";

		public static string ACHIEVEMENT_NORMAL5_1 = "YOUR_ACHIEVEMENT_NORMAL5_1_ID";
		public static string ACHIEVEMENT_NORMAL5_2 = "YOUR_ACHIEVEMENT_NORMAL5_2_ID";

		/// <summary>
		/// Follows the same layout as the normal set: five entries for tier one and two for each
		/// later tier.
		/// </summary>
		public static string ACHIEVEMENT_DARK1_1 = "YOUR_ACHIEVEMENT_DARK1_1_ID";
		public static string ACHIEVEMENT_DARK1_2 = "YOUR_ACHIEVEMENT_DARK1_2_ID";
		public static string ACHIEVEMENT_DARK1_3 = "YOUR_ACHIEVEMENT_DARK1_3_ID";
		public static string ACHIEVEMENT_DARK1_4 = "YOUR_ACHIEVEMENT_DARK1_4_ID";
		public static string ACHIEVEMENT_DARK1_5 = "YOUR_ACHIEVEMENT_DARK1_5_ID";

		public static string ACHIEVEMENT_DARK2_1 = "YOUR_ACHIEVEMENT_DARK2_1_ID";
		public static string ACHIEVEMENT_DARK2_2 = "YOUR_ACHIEVEMENT_DARK2_2_ID";

		public static string ACHIEVEMENT_DARK3_1 = "YOUR_ACHIEVEMENT_DARK3_1_ID";
		public static string ACHIEVEMENT_DARK3_2 = "YOUR_ACHIEVEMENT_DARK3_2_ID";

		public static string ACHIEVEMENT_DARK4_1 = "YOUR_ACHIEVEMENT_DARK4_1_ID";
		public static string ACHIEVEMENT_DARK4_2 = "YOUR_ACHIEVEMENT_DARK4_2_ID";

		public static string ACHIEVEMENT_DARK5_1 = "YOUR_ACHIEVEMENT_DARK5_1_ID";
		public static string ACHIEVEMENT_DARK5_2 = "YOUR_ACHIEVEMENT_DARK5_2_ID";

		/// <summary>
		/// Follows the same layout again: five entries for tier one and two each for tiers two to
		/// five.
		/// </summary>
		public static string ACHIEVEMENT_TIME1_1 = "YOUR_ACHIEVEMENT_TIME1_1_ID";
		public static string ACHIEVEMENT_TIME1_2 = "YOUR_ACHIEVEMENT_TIME1_2_ID";
		public static string ACHIEVEMENT_TIME1_3 = "YOUR_ACHIEVEMENT_TIME1_3_ID";
		public static string ACHIEVEMENT_TIME1_4 = "YOUR_ACHIEVEMENT_TIME1_4_ID";
		public static string ACHIEVEMENT_TIME1_5 = "YOUR_ACHIEVEMENT_TIME1_5_ID";

		public static string ACHIEVEMENT_TIME2_1 = "YOUR_ACHIEVEMENT_TIME2_1_ID";
		public static string ACHIEVEMENT_TIME2_2 = "YOUR_ACHIEVEMENT_TIME2_2_ID";

		public static string ACHIEVEMENT_TIME3_1 = "YOUR_ACHIEVEMENT_TIME3_1_ID";
		public static string ACHIEVEMENT_TIME3_2 = "YOUR_ACHIEVEMENT_TIME3_2_ID";

		public static string ACHIEVEMENT_TIME4_1 = "YOUR_ACHIEVEMENT_TIME4_1_ID";
		public static string ACHIEVEMENT_TIME4_2 = "YOUR_ACHIEVEMENT_TIME4_2_ID";

		public static string ACHIEVEMENT_TIME5_1 = "YOUR_ACHIEVEMENT_TIME5_1_ID";
		public static string ACHIEVEMENT_TIME5_2 = "YOUR_ACHIEVEMENT_TIME5_2_ID";
}
