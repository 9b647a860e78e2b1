using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The daily and ad bonus, settings and pause, the back key, links.
public class MenuTests
{
    static ObjectController Screens => ObjectController.Instance;

    static bool Open(string root) => Host.Find(root) != null;

    static void Play()
    {
        World.Run("click Title/Play", "wait 2", "tap Normal 1", "wait 2", "click Row 0/Cell 1", "wait 2");
        Assert.True(Screens.m_canvas[3].activeSelf);
    }

    static Tile MouseTile => TileManager.Instance.m_start.parent.GetComponent<Tile>();

    [Fact]
    public void BonusesGiveAHintAndTheDailyOneComesBackInADay()
    {
        World.Reset(firstRun: false);
        World.Boot(closeBonus: false);
        World.Run("click DailyBonus/Panel/Get", "wait 1");

        Assert.False(Screens.m_popupDailyBonus.activeSelf);
        Assert.Equal("1", Screens.m_textTitleHintCount.text);
        Assert.Equal("1", Screens.m_textChapterHintCount.text);
        Assert.Equal("1", Screens.m_textMainHintCount.text);
        long next = long.Parse(Static.s_dailyBonusTime);
        Assert.InRange(next - Static.NowTime(), 86390, 86400);
        JSONObject saved = new JSONObject(DGMisc.DecodeBase64(PlayerPrefs.GetString("UserData")));
        Assert.Equal(1, (int)saved["HintCount"].n);
        Assert.Equal(Static.s_dailyBonusTime, saved["DailyBonusTime"].str);

        // A rewarded ad for the locked chapter opens the ad bonus: one more hint, same daily time.
        World.Run("click Title/Play", "wait 2", "click Normal 5/Locker/Ads", "wait 1");
        Assert.True(Screens.m_popupAdBonus.activeSelf);
        World.Run("click AdBonus/Panel/Get", "wait 1");
        Assert.False(Screens.m_popupAdBonus.activeSelf);
        Assert.Equal("2", Screens.m_textChapterHintCount.text);
        Assert.Equal(next.ToString(), Static.s_dailyBonusTime);

        World.Restart();
        Assert.Equal(2, Static.s_hintCount);
        Assert.Equal("2", Screens.m_textTitleHintCount.text);
        Assert.Null(Host.Find("Title/Intro")); // the Intro animation has run
        Assert.False(Screens.m_popupDailyBonus.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Theory]
    [InlineData("+60", false)]
    [InlineData("-60", true)]
    [InlineData("tomorrow", true)]
    public void DailyBonusIsDueUnlessTheStoredTimeIsInTheFuture(string stored, bool due)
    {
        World.Reset(firstRun: false);
        string time = stored[0] == '+' || stored[0] == '-' ? (Static.NowTime() + long.Parse(stored)).ToString() : stored;
        PlayerPrefs.SetString("UserData", DGMisc.EncodeBase64("{\"DailyBonusTime\":\"" + time + "\",\"HintCount\":3}"));
        World.Boot(closeBonus: false);

        Assert.Equal("3", Screens.m_textTitleHintCount.text);
        Assert.Equal(due, Screens.m_popupDailyBonus.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void SettingsTogglesAreKeptAndApplied()
    {
        World.Start();
        World.Run("click Title/Bottom/Setting");
        Assert.True(Screens.m_popupSetting.activeSelf);
        Assert.False(Screens.m_popupPause.activeSelf);
        World.Run("toggle Setting/Panel/Sound", "toggle Setting/Panel/Effects", "toggle Setting/Panel/JoyPad", "toggle Setting/Panel/Line");

        // Sound and Effects are inverted: checked means off.
        SoundManager sound = SoundManager.Instance;
        Assert.False(sound.m_bgSound.enabled);
        Assert.False(sound.m_fxSound.enabled);
        Assert.False(sound.m_fxSound2.enabled);
        Assert.Equal(0, PlayerPrefs.GetInt("IsSound", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("IsEffect", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("IsJoyPad", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("IsFootPrint", 1));

        World.Run("toggle Setting/Panel/Sound", "click Setting/Panel/Close");
        Assert.True(sound.m_bgSound.enabled);
        Assert.True(sound.m_bgSound.isPlaying);
        Assert.False(Screens.m_popupSetting.activeSelf);

        Play();
        Assert.True(GameManager.Instance.m_joyPad.activeSelf);
        Assert.Equal("Line", GameManager.Instance.m_lineRenderer.material.name);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void PauseOpensInPlayAndReplayRestartsTheLevel()
    {
        World.Start();
        Play();
        Assert.Equal(TileType.Start, MouseTile.m_tileType);
        World.Run("swipe Up", "wait 2");
        Assert.NotEqual(TileType.Start, MouseTile.m_tileType);
        Assert.True(GameManager.Instance.m_lineRenderer.positionCount > 0);

        World.Run("click HUD/Bottom/Setting");
        Assert.True(Screens.m_popupPause.activeSelf);
        Assert.False(Screens.m_popupSetting.activeSelf);
        World.Run("toggle Pause/Panel/JoyPad");
        Assert.True(GameManager.Instance.m_joyPad.activeSelf);

        World.Run("click Pause/Panel/Replay", "wait 1");
        Assert.False(Screens.m_popupPause.activeSelf);
        Assert.Equal(TileType.Start, MouseTile.m_tileType);
        Assert.Equal(0, GameManager.Instance.m_lineRenderer.positionCount);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void FootPrintOrLineIsOneChoiceWhoseCheckedToggleStaysOn()
    {
        World.Start();
        Play();
        World.Run("click HUD/Bottom/Setting");
        LineRenderer trail = GameManager.Instance.m_lineRenderer;
        Assert.Equal("FootPrint", trail.material.name);

        World.Run("toggle Pause/Panel/Line");
        Assert.False(GameData.Instance.IsFootPrint);
        Assert.Equal("Line", trail.material.name);
        Assert.Contains("toggle Pause/Panel/FootPrint: off", Host.Show());
        // Clicking the checked one changes nothing; the other one takes one click.
        World.Run("toggle Pause/Panel/Line");
        Assert.False(GameData.Instance.IsFootPrint);
        World.Run("toggle Pause/Panel/FootPrint");
        Assert.True(GameData.Instance.IsFootPrint);
        Assert.Equal("FootPrint", trail.material.name);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void BackKeyGoesBackAScreenAtATimeThenAsksToExit()
    {
        World.Start();
        Play();
        World.Run("key Escape", "wait 2");
        Assert.True(Screens.m_canvas[2].activeSelf);
        Assert.False(Screens.m_canvas[3].activeSelf);
        // The level list offers the way back to the chapters.
        Assert.Null(Host.Find("HUD/Bottom/BackToLevel"));
        Assert.NotNull(Host.Find("HUD/Bottom/BackToChapter"));
        World.Run("key Escape", "wait 2");
        Assert.True(Screens.m_canvas[1].activeSelf);
        Assert.False(Screens.m_canvas[2].activeSelf);
        World.Run("key Escape", "wait 2");
        Assert.True(Screens.m_canvas[0].activeSelf);
        Assert.False(Screens.m_canvas[1].activeSelf);
        Assert.False(Open("Exit"));

        World.Run("key Escape");
        Assert.True(Open("Exit"));
        World.Run("click Exit/Panel/Yes");
        Assert.True(Player.IsQuitting);
        Assert.True(World.Printed("[Application] quit"));
        Assert.Contains("IsDoneTutorial1", File.ReadAllText(Path.Combine(Player.PersistentDataPath, "PlayerPrefs.json")));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void BackKeyClosesTheTopPopupBeforeTheScreenAndTheScreenBeforeExit()
    {
        World.Start();
        World.Run("click Title/Bottom/Setting", "click Title/Bottom/More");
        World.Run("key Escape", "wait 1");
        Assert.False(Open("Ixrera"));
        Assert.True(Screens.m_popupSetting.activeSelf);
        World.Run("key Escape", "wait 1");
        Assert.False(Screens.m_popupSetting.activeSelf);
        Assert.False(Open("Exit"));

        World.Run("click Title/Play", "wait 2", "tap Normal 1", "wait 2", "click HUD/Bottom/Setting");
        World.Run("key Escape", "wait 2");
        Assert.False(Screens.m_popupSetting.activeSelf);
        Assert.True(Screens.m_canvas[2].activeSelf);
        World.Run("key Escape", "wait 2");
        Assert.True(Screens.m_canvas[1].activeSelf);
        Assert.False(Open("Exit"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void BackKeyIsIgnoredWhileTheScreenSwitches()
    {
        World.Start();
        World.Run("click Title/Play", "key Escape");
        Assert.True(TileManager.Instance.m_switcher.m_isSwitching);
        World.Run("wait 2");
        Assert.True(Screens.m_canvas[1].activeSelf);
        Assert.False(Open("Exit"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void LinksOpenTheStoreFacebookPromoAndSignInScreens()
    {
        World.Start();
        Screens.m_popupReview.SetActive(true);
        World.Run("click Review/Panel/Review", "wait 1");
        Assert.True(World.Printed("[Application] open URL " + Define.ReviewUrl));
        Assert.False(Open("Review"));

        World.Run("click Title/Bottom/Facebook");
        Assert.True(World.Printed("[Application] open URL https://www.facebook.com/"));
        World.Run("click Title/Bottom/More", "click Ixrera/Panel/Open");
        Assert.True(World.Printed("[Application] open URL " + Define.PromoUrl));
        World.Run("click Title/Bottom/Achievement", "click Title/Bottom/Leaderboard");
        Assert.True(World.Printed("[Social] show achievements"));
        Assert.True(World.Printed("[Social] show leaderboards"));
        Assert.Empty(Player.Errors);
    }
}
