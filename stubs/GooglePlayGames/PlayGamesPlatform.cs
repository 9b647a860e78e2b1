// Stand-in for the Google Play Games sign-in plug-in (not the real package): it prints what it would set up.
using UnityStandIn;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        static PlayGamesClientConfiguration s_configuration;

        PlayGamesPlatform()
        {
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_configuration = configuration;
            Player.Print("[PlayGames] initialised");
        }

        public static void Activate()
        {
            Player.Print(s_configuration == null ? "[PlayGames] activated with the default configuration" : "[PlayGames] activated");
        }
    }
}
