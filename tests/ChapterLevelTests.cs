using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The chapter pages, the level list, the store and the rewarded ads that open the last chapter of each
// mode.
public class ChapterLevelTests
{
    /// <summary>
    /// Chapter pages sit under this path as "Mode/Mode n", with n counting chapters from 1; the
    /// fifth page of each mode carries a Locker with Ads, Buy and AdsCount.
    /// </summary>
    const string Pages = "Chapter/Pages/";
    /// <summary>
    /// Level cells sit at "Row r/Cell c" under the list content, with r from 0 and c from 1 to 5,
    /// five levels to a row. Cell(0, 2) is level 2 and Cell(1, 5) is level 10, until the banner row
    /// pushes every later row down by one.
    /// </summary>
    const string Rows = "Level/Scroll/Content/Row ";

    static ObjectController C => ObjectController.Instance;

    static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

    static bool Shown(string path) => Host.Find(path) != null;

    static string Cell(int row, int column) => Rows + row + "/Cell " + column;

    /// <summary>
    /// Each screen change gets a 2-second wait so that the next step reads the screen that was
    /// opened.
    /// </summary>
    static void OpenChapters() => World.Run("click Title/Play", "wait 2");

    /// <summary>
    /// chapter is a page path under Pages, such as "Normal/Normal 1".
    /// </summary>
    static void OpenLevels(string chapter) => World.Run("click Title/Play", "wait 2", "tap " + Pages + chapter, "wait 2");

    // Counts how often the object it sits on is shown.
    class Seen : MonoBehaviour
    {
        public int shows;
        void OnEnable() => shows++;
    }

    [Fact]
    public void PlayOpensChaptersWhosePagesTurnAndShowProgressAndATapOpensTheLevels()
    {
        World.Start();
        // Index 0 of each array is a mode's first chapter. Setting 57 of its 100 levels done
        // should show "57%", and setting 100 on index 1 should mark the second chapter cleared.
        Static.s_mode1LastLevel[0] = 57;
        Static.s_mode1LastLevel[1] = 100;
        Static.s_mode2LastLevel[0] = 30;
        OpenChapters();
        Assert.True(C.m_canvas[1].activeSelf);
        Assert.False(C.m_canvas[0].activeSelf);
        Assert.Equal("57%", Text(Pages + "Normal/Normal 1/Progress"));
        // 57 of 100 levels gives a fill of 0.57, compared to three decimals.
        Assert.Equal(0.57f, Host.Find(Pages + "Normal/Normal 1/Fill").GetComponent<Image>().fillAmount, 3);
        Assert.False(Shown(Pages + "Normal/Normal 1/Clear"));
        Assert.True(Shown(Pages + "Normal/Normal 2/Clear"));
        Assert.Equal("30%", Text(Pages + "Dark/Dark 1/Progress"));
        // No Time progress was set, so Time's first chapter reads 0%.
        Assert.Equal("0%", Text(Pages + "Time/Time 1/Progress"));

        RectTransform pages = Host.Find("Chapter/Pages").GetComponent<RectTransform>();
        World.Run("swipe Left Chapter/Pages", "wait 0.5");
        Assert.Equal(GameMode.DarkMode, Static.s_gameMode);
        // Pages are 800 units apart: the Dark page (index 1) moves the strip to -800 and the Time
        // page to -1600.
        Assert.Equal(-800f, pages.anchoredPosition.x, 1);
        // A later drag with no sideways swipe turns no page.
        World.Run("swipe Up Chapter/Pages", "wait 0.5");
        Assert.Equal(GameMode.DarkMode, Static.s_gameMode);
        World.Run("click Chapter/Right", "wait 0.5");
        Assert.Equal(GameMode.Time, Static.s_gameMode);
        Assert.Equal(-1600f, pages.anchoredPosition.x, 1);
        Assert.False(Shown("Chapter/Right"));
        World.Run("click Chapter/Left", "wait 0.5", "swipe Right Chapter/Pages", "wait 0.5");
        Assert.Equal(GameMode.Normal, Static.s_gameMode);
        Assert.Equal(0f, pages.anchoredPosition.x, 1);
        Assert.False(Shown("Chapter/Left"));

        World.Run("tap " + Pages + "Normal/Normal 2", "wait 2");
        // Normal 2 is chapter index 1, and the camera takes that chapter's theme colour.
        Assert.Equal(1, Static.s_selectedChapter);
        Assert.Equal(C.m_themes[1].m_cameraColor, C.m_mainCamera.backgroundColor);
        Assert.True(C.m_canvas[2].activeSelf);
        Assert.False(C.m_canvas[1].activeSelf);
        Assert.True(Shown("HUD/ModeNormal"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ALockedLastChapterIgnoresTaps()
    {
        World.Start();
        OpenChapters();
        // With no ads shown, the last chapter stays locked, so the tap leaves the chapter pages up
        // and the selected chapter at 0.
        World.Run("tap " + Pages + "Normal/Normal 5", "wait 2");
        Assert.True(C.m_canvas[1].activeSelf);
        Assert.False(C.m_canvas[2].activeSelf);
        Assert.Equal(0, Static.s_selectedChapter);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void LevelListMarksProgressAndAnOpenLevelLoadsItsMap()
    {
        World.Start();
        Static.s_mode1LastLevel[0] = 7;
        OpenLevels("Normal/Normal 1");
        // 100 levels in rows of five give rows 0 to 19, plus one banner row. With 7 levels done,
        // the banner is row 2, right after the row holding level 7, so level 11 moves down to row
        // 3.
        Assert.Equal(21, Host.Find("Level/Scroll/Content").transform.childCount);
        Assert.True(Shown(Cell(2, 3) + "/Banner"));
        // Cells of the banner row are disabled buttons.
        Assert.False(Host.Find(Cell(2, 1)).GetComponent<Button>().enabled);
        Assert.Equal("10", Text(Cell(1, 5) + "/Number"));
        Assert.Equal("11", Text(Cell(3, 1) + "/Number"));
        // With 7 done, level 7 (row 1, cell 2) is Complete. Level 8 is open, with neither mark,
        // and level 9 is Locked with its button off.
        Assert.True(Shown(Cell(1, 2) + "/Complete"));
        Assert.False(Shown(Cell(1, 3) + "/Complete"));
        Assert.False(Shown(Cell(1, 3) + "/Lock"));
        Assert.True(Shown(Cell(1, 4) + "/Lock"));
        Assert.False(Host.Find(Cell(1, 4)).GetComponent<Button>().enabled);

        World.Run("click " + Cell(0, 2), "wait 2");
        Assert.True(C.m_canvas[3].activeSelf);
        Assert.False(C.m_canvas[2].activeSelf);
        Assert.Equal("Lv.2", C.m_textLevel.text);
        Assert.Equal(2, Static.s_selectdLevel);
        // Level 2's map has 6 rows, indexed [row][column], with Start at row 1, column 0 and End
        // at row 0, column 4.
        Assert.Equal(6, TileManager.Instance.m_tiles.Count);
        Assert.Equal(TileType.Start, TileManager.Instance.m_tiles[1][0].m_tileType);
        Assert.Equal(TileType.End, TileManager.Instance.m_tiles[0][4].m_tileType);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void TheDarkPagesListReadsTheDarkModesProgressWithTheBannerAfterTheLastLevel()
    {
        World.Start();
        Static.s_mode1LastLevel[0] = 12;
        Static.s_mode2LastLevel[0] = 100;
        World.Run("click Title/Play", "wait 2", "swipe Left Chapter/Pages", "wait 0.5", "tap " + Pages + "Dark/Dark 1", "wait 2");
        // With 100 Dark levels done, the banner follows row 19 (levels 96 to 100) as row 20.
        // Normal progress of 12 would have put it at row 3, so its absence shows that the Dark
        // list reads s_mode2LastLevel.
        Assert.True(Shown(Cell(20, 3) + "/Banner"));
        Assert.False(Shown(Cell(3, 3) + "/Banner"));
        Assert.Equal("100", Text(Cell(19, 5) + "/Number"));
        Assert.True(Shown(Cell(19, 5) + "/Complete"));
        Assert.False(Shown(Cell(19, 5) + "/Lock"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ALockedLevelAndALevelWithoutAMapFileDoNothing()
    {
        World.Start();
        Static.s_mode1LastLevel[0] = 1;
        OpenLevels("Normal/Normal 1");
        // Level 3 has a map (N_00002) but lies past the next level.
        World.Run("click " + Cell(0, 3), "wait 2");
        // The click is ignored and the list stays up.
        Assert.True(C.m_canvas[2].activeSelf);

        // At last level 3, level 4 is open, but Maps/N_00003 does not exist.
        Static.s_mode1LastLevel[0] = 3;
        // Going back to the chapters and in again rebuilds the list with the new progress of 3.
        World.Run("click HUD/Bottom/BackToChapter", "wait 2", "tap " + Pages + "Normal/Normal 1", "wait 2");
        Assert.True(Host.Find(Cell(0, 4)).GetComponent<Button>().enabled);
        World.Run("click " + Cell(0, 4), "wait 2");
        Assert.True(C.m_canvas[2].activeSelf);
        Assert.False(C.m_canvas[3].activeSelf);
        // No level was selected, so s_selectdLevel keeps 0.
        Assert.Equal(0, Static.s_selectdLevel);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void StorePurchasesAndRestoreAreDeclinedWithTheIndicatorShownAndNothingGranted()
    {
        World.Start();
        GameObject spinner = Indicator.Instance.indicator;
        // Seen counts every activation of the spinner from here on.
        Seen seen = spinner.AddComponent<Seen>();
        World.Run("click Title/Hint");
        Assert.True(C.m_popupShop.activeSelf);
        World.Run("click Shop/Panel/Hint50", "click Shop/Panel/Hint2", "click Shop/Panel/NoAds", "click Shop/Panel/Restore",
            "click Shop/Panel/Close", "click Title/Bottom/NoAds", "click NoAds/Panel/Buy");
        OpenChapters();
        World.Run("click " + Pages + "Normal/Normal 5/Locker/Buy", "click " + Pages + "Time/Time 5/Locker/Buy");

        // Seven shows, one for each request: Hint50, Hint2, NoAds and Restore in the shop, Buy in
        // the NoAds popup, and the two locker Buy buttons. The spinner ends hidden after each
        // failure.
        Assert.Equal(7, seen.shows);
        Assert.False(spinner.activeSelf);
        Assert.True(World.Printed("Purchase of " + Define.IAP_HINT_50 + " failed"));
        Assert.True(World.Printed("Purchase of " + Define.IAP_ADS_FREE + " failed"));
        Assert.True(World.Printed("Purchase of " + Define.IAP_THEME_3 + " failed"));
        Assert.True(World.Printed("restore: nothing is owned"));
        Assert.Equal(0, Static.s_hintCount);
        Assert.Equal("0", C.m_textChapterHintCount.text);
        Assert.False(GameData.Instance.IsAdsFree);
        // Neither a declined purchase nor the restore grants hints, ad removal or a chapter, so
        // both lockers stay up.
        Assert.False(Static.s_isOpenMode1LastChapter || Static.s_isOpenMode3LastChapter);
        Assert.True(C.m_theme1Locker.activeSelf && C.m_theme3Locker.activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void EachRewardedAdCountsAndTheLastChapterOpensAtItsThreshold()
    {
        World.Start();
        OpenChapters();
        string locker = Pages + "Normal/Normal 5/Locker/";
        // The counter reads ads shown over this mode's threshold, which is 3 for Normal here.
        Assert.Equal("0/3", Text(locker + "AdsCount"));
        World.Run("click " + locker + "Ads");
        Assert.Equal("1/3", Text(locker + "AdsCount"));
        Assert.True(C.m_popupAdBonus.activeSelf);
        Assert.False(Static.s_isOpenMode1LastChapter);
        // The popup is closed between ads. The third ad reaches 3/3, which opens the chapter and
        // removes its locker.
        World.Run("click AdBonus/Panel/Close", "click " + locker + "Ads", "click AdBonus/Panel/Close", "click " + locker + "Ads");
        Assert.Equal("3/3", C.m_textNeedAdsCount[0].text);
        Assert.True(C.m_popupAdBonus.activeSelf);
        Assert.True(Static.s_isOpenMode1LastChapter);
        Assert.False(C.m_theme1Locker.activeSelf);
        // The opened chapter is saved at once, as base64 JSON under the UserData key.
        Assert.Contains("\"IsOpenMode1LastChapter\":true", DGMisc.DecodeBase64(PlayerPrefs.GetString("UserData")));

        World.Run("click AdBonus/Panel/Close", "tap " + Pages + "Normal/Normal 5", "wait 2");
        // The fifth chapter, index 4, now opens to its level list.
        Assert.Equal(4, Static.s_selectedChapter);
        Assert.True(C.m_canvas[2].activeSelf);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void OneSharedAdCounterOpensEachModeAtItsOwnThresholdAndZeroNeverOpens()
    {
        World.Start();
        // Thresholds per mode are Normal 1, Dark 2 and Time 0.
        C.m_needAdsCount = new[] { 1, 2, 0 };
        OpenChapters();
        World.Run("click " + Pages + "Normal/Normal 5/Locker/Ads");
        Assert.True(Static.s_isOpenMode1LastChapter);
        Assert.False(Static.s_isOpenMode2LastChapter);
        // The count is shared: Normal's one ad already shows as 1 of Dark's 2.
        Assert.Equal("1/2", Text(Pages + "Dark/Dark 5/Locker/AdsCount"));
        World.Run("click AdBonus/Panel/Close", "click " + Pages + "Dark/Dark 5/Locker/Ads",
            "click AdBonus/Panel/Close", "click " + Pages + "Time/Time 5/Locker/Ads");
        // Three ads in all open Dark (3 ≥ 2), but Time's threshold of 0 keeps its locker up.
        Assert.Equal(3, Static.s_shownAdsCount);
        Assert.True(Static.s_isOpenMode2LastChapter);
        Assert.False(C.m_theme2Locker.activeSelf);
        Assert.False(Static.s_isOpenMode3LastChapter);
        Assert.True(C.m_theme3Locker.activeSelf);
        Assert.Empty(Player.Errors);
    }
}
