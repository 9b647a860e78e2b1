/*
 * Runs the game from Splash through World's helpers and checks how it starts: the title screen,
 * the first-run tutorial, ads, remote settings, saved progress and push setup. Each test first
 * calls World.Reset or World.Start, which gives it a fresh data folder and fresh statics. Any
 * PlayerPrefs or remote-settings file a test needs is written after that reset and before
 * World.Boot loads Splash. Clicks, swipes and waits go through Host by way of World.Run, and
 * results are read from the game's singletons, scene objects and Player output. Every test also
 * asserts that Player.Errors is empty.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsTheTitleWithMusicHintsAndTheDueDailyBonus()
    {
        World.Reset();
        // closeBonus is false so the daily bonus popup, due on a first run, stays open for the
        // assertion below.
        World.Boot(closeBonus: false);

        ObjectController controller = ObjectController.Instance;
        Assert.True(controller.m_canvas[0].activeSelf);
        Assert.True(Host.Find("Title/TitleEn").activeSelf);
        Assert.Equal("MAZE CAT : ROOKIE", Host.Find("Title/TitleEn").GetComponent<Text>().text);
        Assert.Equal("MainBg", SoundManager.Instance.m_bgSound.clip.name);
        Assert.True(SoundManager.Instance.m_bgSound.isPlaying);
        // A first run starts with zero hints.
        Assert.Equal("0", controller.m_textTitleHintCount.text);
        Assert.True(controller.m_popupDailyBonus.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void FirstRunPlayGoesToLevelOneWithTheTutorialTakingUpThenDown()
    {
        World.Start(firstRun: true);
        World.Run("click Title/Play", "wait 1.5");

        ObjectController controller = ObjectController.Instance;
        Assert.True(controller.m_canvas[3].activeSelf);
        Assert.False(controller.m_canvas[0].activeSelf);
        Assert.Equal("Lv.1", controller.m_textLevel.text);
        Assert.True(controller.m_popupTutorial.activeSelf);
        Assert.Equal(new Vector2(0, 2), MouseTile()); // Maps/N_00000's Start

        // Swiping Down before Up leaves the mouse on Start, so the tutorial's first step only
        // accepts Up.
        World.Run("swipe Down", "wait 1");
        Assert.Equal(new Vector2(0, 2), MouseTile());
        World.Run("swipe Up", "wait 1.5");
        Assert.Equal(new Vector2(2, 5), MouseTile());
        Assert.True(controller.m_popupTutorial.activeSelf);

        // Right is refused in the same way, because only Down is accepted at (2, 5).
        World.Run("swipe Right", "wait 1");
        Assert.Equal(new Vector2(2, 5), MouseTile());
        World.Run("swipe Down", "wait 3");
        Assert.NotEqual(new Vector2(2, 5), MouseTile());
        Assert.False(controller.m_popupTutorial.activeSelf);
        // The default of 1 means a missing key would fail here, so the tutorial must have saved
        // IsFirstTime as 0.
        Assert.Equal(0, PlayerPrefs.GetInt("IsFirstTime", 1));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void FirstRunWithoutTheFirstMapStaysOnTheTitle()
    {
        // Player state is global across tests, so the real data path is saved here and restored in
        // finally.
        string assets = Player.DataPath;
        try
        {
            World.Reset(firstRun: true);
            // This must come after Reset, which replaces PersistentDataPath. It points DataPath at
            // a new, empty Assets folder, so the first map cannot be loaded.
            Player.DataPath = Directory.CreateDirectory(Path.Combine(Player.PersistentDataPath, "Assets")).FullName;
            World.Boot();
            World.Run("click Title/Play", "wait 2");

            Assert.True(ObjectController.Instance.m_canvas[0].activeSelf);
            Assert.False(ObjectController.Instance.m_canvas[3].activeSelf);
            Assert.False(ObjectController.Instance.m_popupTutorial.activeSelf);
            // A failed load must not leave the scene switcher stuck mid-switch.
            Assert.False(Switcher().m_isSwitching);
            Assert.True(GameData.Instance.IsFirstTime);
            Assert.Empty(Player.Errors);
        }
        finally
        {
            Player.DataPath = assets;
        }
    }

    [Fact]
    public void BannerShowsAndPlacesTheBottomItemsUnlessAdsAreRemoved()
    {
        World.Reset();
        World.Boot();
        Assert.True(AdmobBanner.Instance.isBannerShow);
        // Takes the last banner line, in case the banner logs more than once.
        Assert.EndsWith("shown at Bottom", Player.Output.Last(line => line.StartsWith("[AdMob] banner")));
        // The editor build's banner height is 0, so the items sit at the pivot's own height.
        Assert.All(AdsManager.Instance.bottomItems, item => Assert.Equal(Vector2.zero, item.anchoredPosition));
        Assert.True(World.Printed("[ironSource] init"));
        Assert.False(World.Printed("[AdMob] interstitial"));
        Assert.Empty(Player.Errors);

        World.Reset();
        // AdsFree is set after Reset and before Boot, so the ads managers see it when they start.
        PlayerPrefs.SetInt("AdsFree", 123);
        World.Boot();
        Assert.False(AdmobBanner.Instance.isBannerShow);
        // With ads removed, no ad SDK may log at all.
        Assert.False(World.Printed("[AdMob]"));
        Assert.False(World.Printed("[ironSource]"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void RemoteAdsShowFirstShowsAnInterstitialOnTheFirstRunOnly()
    {
        World.Reset(firstRun: true);
        // Reset gives each run a new data folder, so the settings file is written after it.
        WriteRemoteSettings("{\"ADS_SHOW_FIRST\": true}");
        World.Boot();
        Assert.True(World.Printed("[AdMob] interstitial YOUR_ADMOB_INTERSTITIAL_UNIT_ID shown"));

        World.Reset(firstRun: false);
        WriteRemoteSettings("{\"ADS_SHOW_FIRST\": true}");
        World.Boot();
        // The remote value is loaded, yet with firstRun false no interstitial may be shown.
        Assert.True(Config.Instance.ADS_SHOW_FIRST);
        Assert.False(World.Printed("[AdMob] interstitial"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void RemoteSettingsOverrideConfig()
    {
        World.Reset(firstRun: false);
        WriteRemoteSettings("{\"ADS_PLAY_COUNT_LIMIT\":10,\"ADS_PLAY_COUNT_LIMIT_1\":11,\"ADS_PLAY_COUNT_LIMIT_2\":12,"
            + "\"ADS_PLAY_COUNT_LIMIT_3\":13,\"ADS_PLAY_COUNT_LIMIT_4\":14,\"ADS_PLAY_COUNT_LIMIT_5\":15,"
            + "\"ADS_PLAY_COUNT_CHECK_1\":21,\"ADS_PLAY_COUNT_CHECK_2\":22,\"ADS_PLAY_COUNT_CHECK_3\":23,"
            + "\"ADS_PLAY_COUNT_CHECK_4\":24,\"ADS_PLAY_COUNT_CHECK_5\":25,\"ADS_SHOW_FIRST\":true,"
            + "\"ADS_PAUSE_TIME\":31,\"REVIEW_POPUP_PLAY_COUNT\":32,\"REVIEW_POPUP_ID\":33}");
        World.Boot();

        Config c = DGSingleton<Config>.Instance;
        // Expected values follow the order of the fields listed: the limits are 10–15, the checks
        // 21–25, then 31, 32 and 33.
        Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 21, 22, 23, 24, 25, 31, 32, 33 }, new[] {
            c.ADS_PLAY_COUNT_LIMIT, c.ADS_PLAY_COUNT_LIMIT_1, c.ADS_PLAY_COUNT_LIMIT_2, c.ADS_PLAY_COUNT_LIMIT_3,
            c.ADS_PLAY_COUNT_LIMIT_4, c.ADS_PLAY_COUNT_LIMIT_5, c.ADS_PLAY_COUNT_CHECK_1, c.ADS_PLAY_COUNT_CHECK_2,
            c.ADS_PLAY_COUNT_CHECK_3, c.ADS_PLAY_COUNT_CHECK_4, c.ADS_PLAY_COUNT_CHECK_5, c.ADS_PAUSE_TIME,
            c.REVIEW_POPUP_PLAY_COUNT, c.REVIEW_POPUP_ID });
        Assert.True(c.ADS_SHOW_FIRST);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void HintsBonusTimeSettingsAndProgressSurviveARestart()
    {
        // The bonus popup is left open so its Get button can be clicked.
        World.Start(closeBonus: false);
        // Takes the bonus hint, turns sound off, then clears level 1 of Normal 1 with Up, Right
        // and Down to reach the result popup.
        World.Run("click DailyBonus/Panel/Get", "click Title/Bottom/Setting", "toggle Setting/Panel/Sound",
            "click Setting/Panel/Close", "click Title/Play", "wait 1.5", "tap Normal 1", "wait 1.5",
            "click Cell 1", "wait 1.5", "swipe Up", "wait 2", "swipe Right", "wait 2", "swipe Down", "wait 2");
        Assert.True(ObjectController.Instance.m_popupGameResult.activeSelf);
        // Quitting lets the player save its prefs before Restart reuses the same data folder.
        World.Run("quit");

        World.Restart();
        // Only the daily bonus added a hint, so "1" shows that it was saved.
        Assert.Equal("1", ObjectController.Instance.m_textTitleHintCount.text);
        Assert.False(ObjectController.Instance.m_popupDailyBonus.activeSelf);
        // The toggled sound setting survives the restart and leaves background music disabled.
        Assert.False(SoundManager.Instance.m_bgSound.enabled);
        World.Run("click Title/Play", "wait 1.5");
        Assert.Equal("1%", Host.Find("Chapter/Pages/Normal/Normal 1/Progress").GetComponent<Text>().text);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void SaveDataMissingKeysKeepsTheDefaults()
    {
        World.Reset(firstRun: false);
        // Only two keys are saved. The rest must fall back to their defaults rather than fail the
        // load.
        SaveData("{\"HintCount\":4,\"Mode1LastLevel\":[7]}");
        World.Boot(closeBonus: false);

        Assert.Equal("4", ObjectController.Instance.m_textTitleHintCount.text);
        // A one-element array fills index 0 only, so the other four chapters stay 0.
        Assert.Equal(new[] { 7, 0, 0, 0, 0 }, Static.s_mode1LastLevel);
        Assert.Equal(new[] { 0, 0, 0, 0, 0 }, Static.s_mode2LastLevel);
        Assert.Equal(0, Static.s_shownAdsCount);
        Assert.False(Static.s_isOpenMode1LastChapter);
        Assert.True(ObjectController.Instance.m_popupDailyBonus.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void PushButtonRegistersWithOneSignalAfterItStarted()
    {
        World.Start();
        // These three OneSignal lines come from boot alone, before any click.
        Assert.True(World.Printed("[OneSignal] notifications cleared"));
        Assert.True(World.Printed("[OneSignal] sound off"));
        Assert.True(World.Printed("[OneSignal] vibration off"));

        World.Run("click Title/Bottom/Setting", "click Setting/Panel/Push");
        Assert.True(World.Printed("[OneSignal] registered for push notifications"));
        // Registration logs the id and a token in one line.
        Assert.Contains(Player.Output, line => line.StartsWith("oneSignalId : ") && line.Contains(" pushToken : token-"));
        Assert.Empty(Player.Errors);
    }

    /// <summary>
    /// The start marker sits under a Tile, and that Tile's m_pos gives the mouse's grid position.
    /// </summary>
    static Vector2 MouseTile() => TileManager.Instance.m_start.parent.GetComponent<Tile>().m_pos;

    static Switch Switcher() => Host.Find("Switcher").GetComponent<Switch>();

    /// <summary>
    /// The JSON is Base64-encoded with DGMisc and stored in the UserData pref.
    /// </summary>
    static void SaveData(string json) => PlayerPrefs.SetString("UserData", DGMisc.EncodeBase64(json));

    /// <summary>
    /// The file is written to Application.persistentDataPath, so it must be written after Reset and
    /// before Boot.
    /// </summary>
    static void WriteRemoteSettings(string json) =>
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "remote-settings.json"), json);
}
