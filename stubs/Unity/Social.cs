// Stand-in for Unity's Social API and the sign-in service behind it (not rebuilt): a local player signs in
// at once, reported achievements are kept, and the achievement and leaderboard screens are printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;
using UnityStandIn;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName => "Local Player";

            public void Authenticate(Action<bool> callback)
            {
                if (!authenticated)
                    Player.Print("[Social] signed in as " + userName);
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        static readonly LocalUser s_localUser = new LocalUser();
        internal static readonly List<(string id, double progress)> s_reported = new List<(string id, double progress)>();

        public static ILocalUser localUser => s_localUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!s_localUser.authenticated)
            {
                Player.Print("[Social] progress of " + achievementID + " not reported: not signed in");
                callback?.Invoke(false);
                return;
            }
            s_reported.Add((achievementID, progress));
            Player.Print(string.Format(CultureInfo.InvariantCulture, "[Social] progress of {0}: {1}%", achievementID, progress));
            callback?.Invoke(true);
        }

        public static void ShowAchievementsUI()
        {
            // Each achievement shows the highest progress reported for it, in the order first reported.
            List<string> shown = s_reported.Select(r => r.id).Distinct()
                .Select(id => string.Format(CultureInfo.InvariantCulture, "{0} {1}%", id, s_reported.Where(r => r.id == id).Max(r => r.progress)))
                .ToList();
            Player.Print("[Social] show achievements: " + (shown.Count == 0 ? "none reported" : string.Join(", ", shown)));
        }

        public static void ShowLeaderboardUI()
        {
            Player.Print("[Social] show leaderboards: no scores reported");
        }

        /// <summary>
        /// Unity's Social class has no such member. This one forgets reported progress and signs
        /// the local user out.
        /// </summary>
        internal static void ResetState()
        {
            s_reported.Clear();
            s_localUser.authenticated = false;
        }
    }
}
