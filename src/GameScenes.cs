/*
 * Builds each scene's object tree in code. Register hands the three scene builders and the
 * list-row builder to Player as delegates. Each builder creates GameObjects through the small
 * helpers at the end, adds the game's components, and fills their fields and button listeners.
 * BuildGameScene joins the screens, popups, board and HUD to ObjectController and the other
 * managers, and BuildEditor reuses the sound and board builders. The object names chosen here are
 * the paths that Host's Find matches and its Show lists.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// The game's start: builds the objects of the scenes "Splash", "GameScene" and "Editor" and joins their
/// fields and buttons as the Unity scenes hold them, and registers the scenes and the editor's list prefab
/// with the player. Art and sound are blank placeholders carrying the names the scripts look for.
/// </summary>
public static class GameScenes
{
    /// <summary>
    /// The builders are passed as delegates and are not called here.
    /// </summary>
    public static void Register()
    {
        Player.RegisterScene("Splash", BuildSplash);
        Player.RegisterScene("GameScene", BuildGameScene);
        Player.RegisterScene("Editor", BuildEditor);
        Player.RegisterPrefab("Prefab/Editor/Image-List", BuildImageList);
    }

    #region Splash
    static void BuildSplash()
    {
        GameObject splash = Obj("Splash", null);
        SplashScene scene = splash.AddComponent<SplashScene>();
        // The Splash scene is a single object; its animator's controller holds one clip named
        // Splash, 1.5 long.
        scene.m_animator = Animated(splash, new AnimationClip("Splash", 1.5f));
    }
    #endregion

    #region GameScene
    /// <summary>
    /// Order matters. The board and switcher exist before buttons capture them in lambdas. The
    /// popups exist before the title's NoAds and More buttons and the back-key list refer to them.
    /// OnEachClick runs last, so every button built above gets the sound and logging listeners.
    /// </summary>
    static void BuildGameScene()
    {
        Camera camera = Obj("Main Camera", null).AddComponent<Camera>();
        SoundManager sound = BuildSound();
        ObjectController controller = Obj("ObjectController", null).AddComponent<ObjectController>();
        TileManager board = BuildBoard(camera);

        Switch switcher = Obj("Switcher", null).AddComponent<Switch>();
        GameObject switchAnim = Obj("SwitchAnim", switcher.transform, false);
        switcher.m_animator = Animated(switchAnim, new AnimationClip("Switch", 1.2f));
        switcher.m_rookieFace = Img("Face", switchAnim.transform);
        board.m_switcher = switcher;

        // Screens: Title, Chapter, Level and Game, and the HUD shown with Level and Game.
        GameObject title = Screen("Title", true);
        GameObject chapter = Screen("Chapter", false);
        GameObject level = Screen("Level", false);
        GameObject game = Screen("Game", false);
        GameObject hud = Screen("HUD", false);
        // The index order is relied on elsewhere: Host's DrawBoard reads index 3 as the Game
        // screen, and GameState refers to canvas 3.
        controller.m_canvas = new GameObject[] { title, chapter, level, game };
        controller.m_canvasMain = hud;

        // Popups: a root whose child 0 holds the popup's script and its close button.
        PopupClose tutorial = Popup<PopupClose>("Tutorial");
        Animated(tutorial.gameObject, new AnimationClip("Tutorial - Empty", 0.5f), new AnimationClip("Tutorial - 2", 0.5f));
        PopupResult result = Popup<PopupResult>("GameResult");
        result.m_textLevel = Txt("Level", result.transform);
        // Next, Replay and Back are created without listeners and only stored in the popup's
        // fields, while Share is wired straight to OnShare.
        result.m_btnNext = Btn("Next", result.transform, null);
        result.m_btnReplay = Btn("Replay", result.transform, null);
        result.m_btnBack = Btn("Back", result.transform, null);
        Btn("Share", result.transform, result.OnShare);
        PopupFail fail = Popup<PopupFail>("GameFail");
        fail.m_textLevel = Txt("Level", fail.transform);
        fail.m_btnReplay = Btn("Replay", fail.transform, null);
        fail.m_btnBack = Btn("Back", fail.transform, null);
        PopupShop shop = Popup<PopupShop>("Shop");
        Btn("Hint50", shop.transform, shop.OnClickHint50);
        Btn("Hint20", shop.transform, shop.OnClickHint20);
        Btn("Hint5", shop.transform, shop.OnClickHint5);
        Btn("Hint2", shop.transform, shop.OnClickHint2);
        shop.m_btnNoAds = Btn("NoAds", shop.transform, shop.OnClickAdsFree).gameObject;
        shop.m_btnRestore = Btn("Restore", shop.transform, shop.OnClickRestore).gameObject;
        PopupBonus dailyBonus = Popup<PopupBonus>("DailyBonus");
        // Both bonus popups use PopupBonus; this flag is the one difference set here.
        dailyBonus.m_isDailyBonus = true;
        Btn("Get", dailyBonus.transform, dailyBonus.OnGetBonus);
        PopupBonus adBonus = Popup<PopupBonus>("AdBonus");
        Btn("Get", adBonus.transform, adBonus.OnGetBonus);
        PopupSetting setting = SettingPopup("Setting");
        // NotificationManager is a root object of its own, and the Setting popup's Push button
        // calls into it.
        NotificationManager notifications = Obj("NotificationManager", null).AddComponent<NotificationManager>();
        Btn("Push", setting.transform, notifications.RegisterForPushNotifications);
        PopupSetting pause = SettingPopup("Pause");
        // Pause is a second PopupSetting with the same toggles plus a Replay button.
        pause.m_buttonReplay = Btn("Replay", pause.transform, null);
        PopupReview review = Popup<PopupReview>("Review");
        Btn("Review", review.transform, review.OnGoToReview);
        PopupNoAds noAds = Popup<PopupNoAds>("NoAds");
        Btn("Buy", noAds.transform, noAds.OnClickAdsFree);
        PopupIxrera ixrera = Popup<PopupIxrera>("Ixrera");
        // Define.PromoUrl is read at click time, inside the lambda.
        Btn("Open", ixrera.transform, () => ixrera.OpenUrl(Define.PromoUrl));
        PopupExit exit = Popup<PopupExit>("Exit");
        Btn("Yes", exit.transform, exit.OnExitYes);

        // Each field gets the popup's root, the inactive Canvas made by Screen, not the Panel
        // holding the script.
        controller.m_popupTutorial = tutorial.transform.parent.gameObject;
        controller.m_popupGameResult = result.transform.parent.gameObject;
        controller.m_popupGameFail = fail.transform.parent.gameObject;
        controller.m_popupShop = shop.transform.parent.gameObject;
        controller.m_popupDailyBonus = dailyBonus.transform.parent.gameObject;
        controller.m_popupAdBonus = adBonus.transform.parent.gameObject;
        controller.m_popupSetting = setting.transform.parent.gameObject;
        controller.m_popupPause = pause.transform.parent.gameObject;
        controller.m_popupReview = review.transform.parent.gameObject;
        controller.m_popupNoAds = noAds.transform.parent.gameObject;

        // Title.
        CanvasTitle canvasTitle = title.AddComponent<CanvasTitle>();
        // All five localized titles are created and stored, then deactivated by the loop below.
        canvasTitle.m_titleEn = Txt("TitleEn", title.transform, Define.GameTitle).gameObject;
        canvasTitle.m_titleKr = Img("TitleKr", title.transform).gameObject;
        canvasTitle.m_titleJp = Img("TitleJp", title.transform).gameObject;
        canvasTitle.m_titleCn1 = Img("TitleCn1", title.transform).gameObject;
        canvasTitle.m_titleCn2 = Img("TitleCn2", title.transform).gameObject;
        foreach (GameObject t in new[] { canvasTitle.m_titleEn, canvasTitle.m_titleKr, canvasTitle.m_titleJp, canvasTitle.m_titleCn1, canvasTitle.m_titleCn2 })
        {
            t.SetActive(false);
        }
        GameObject intro = Obj("Intro", title.transform);
        RunAnimation runAnimation = intro.AddComponent<RunAnimation>();
        runAnimation.m_runAnimationName = "Intro";
        runAnimation.m_animator = Animated(intro, new AnimationClip("Intro", 1.0f));
        Btn("Play", title.transform, () =>
        {
            switcher.OnSwitch(0);
            controller.OnTitleButtonLogEvent("Play");
        });
        Btn("Hint", title.transform, board.ShowHint);
        controller.m_textTitleHintCount = Txt("HintCount", title.transform);
        // This bar is later given to AdsManager.bottomItems together with the HUD's bottom bar.
        RectTransform titleBottom = Obj("Bottom", title.transform).GetComponent<RectTransform>();
        Btn("Setting", titleBottom, controller.ShowSetting);
        Btn("Achievement", titleBottom, controller.ShowAchievement);
        Btn("Leaderboard", titleBottom, () => DGSingleton<GameCenterManager>.Instance.ShowLeaderBoard());
        Btn("Facebook", titleBottom, controller.OpenFacebookPage);
        // NoAds and More activate their popup roots directly, without going through
        // ObjectController.
        Btn("NoAds", titleBottom, () => noAds.transform.parent.gameObject.SetActive(true));
        Btn("More", titleBottom, () => ixrera.transform.parent.gameObject.SetActive(true));

        // Chapter: three pages of five chapters, Normal, Dark and Time.
        CanvasChapter canvasChapter = chapter.AddComponent<CanvasChapter>();
        canvasChapter.m_scrollPanel = Obj("Pages", chapter.transform).GetComponent<RectTransform>();
        string[] pageNames = { "Normal", "Dark", "Time" };
        // Per page index 0 to 2: three ads needed to open the locked chapter, with one count text
        // each.
        controller.m_needAdsCount = new int[] { 3, 3, 3 };
        controller.m_textNeedAdsCount = new Text[3];
        GameObject[] lockers = new GameObject[3];
        for (int page = 0; page < 3; page++)
        {
            GameObject pageObject = Obj(pageNames[page], canvasChapter.m_scrollPanel);
            // Pages sit side by side 800 units apart, at x 0, 800 and 1600.
            pageObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(page * 800f, 0);
            for (int i = 0; i < 5; i++)
            {
                // Buttons are named "Normal 1" to "Time 5" and tagged ButtonChapter. The mode
                // comes from the page index, e.g. page 1 gives GameMode.DarkMode.
                GameObject chapterObject = Obj(string.Format("{0} {1}", pageNames[page], i + 1), pageObject.transform, true, "ButtonChapter");
                chapterObject.AddComponent<Image>();
                ButtonChapter buttonChapter = chapterObject.AddComponent<ButtonChapter>();
                buttonChapter.m_gameMode = (GameMode)page;
                buttonChapter.m_chapterIndex = i;
                buttonChapter.m_isLastChapter = i == 4;
                buttonChapter.m_imageComplete = Img("Fill", chapterObject.transform);
                buttonChapter.m_textComplete = Txt("Progress", chapterObject.transform);
                buttonChapter.m_imageClear = Img("Clear", chapterObject.transform, false).gameObject;
                // Only the fifth chapter of a page gets the Locker with Buy and Ads buttons; Buy
                // calls OnBuyTheme1, 2 or 3 by page.
                if (buttonChapter.m_isLastChapter)
                {
                    lockers[page] = Obj("Locker", chapterObject.transform);
                    UnityAction buy = buttonChapter.OnBuyTheme1;
                    if (page == 1)
                        buy = buttonChapter.OnBuyTheme2;
                    else if (page == 2)
                        buy = buttonChapter.OnBuyTheme3;
                    Btn("Buy", lockers[page].transform, buy);
                    Btn("Ads", lockers[page].transform, buttonChapter.ShowAdsForOpeningChapter);
                    controller.m_textNeedAdsCount[page] = Txt("AdsCount", lockers[page].transform);
                }
            }
        }
        // Every page has a fifth chapter, so all three lockers are set.
        controller.m_theme1Locker = lockers[0];
        controller.m_theme2Locker = lockers[1];
        controller.m_theme3Locker = lockers[2];
        canvasChapter.m_dots = new RectTransform[3];
        for (int i = 0; i < 3; i++)
        {
            canvasChapter.m_dots[i] = Obj("Dot" + (i + 1), chapter.transform).GetComponent<RectTransform>();
        }
        // CurDot starts under the first dot.
        canvasChapter.m_curDot = Img("CurDot", canvasChapter.m_dots[0]).GetComponent<RectTransform>();
        // Left starts inactive and Right active.
        canvasChapter.m_btnLeft = Btn("Left", chapter.transform, canvasChapter.PrevPage, false).gameObject;
        canvasChapter.m_btnRight = Btn("Right", chapter.transform, canvasChapter.NextPage).gameObject;
        // Back reverses the switch with index 1, and the chapter canvas's CloseButton points at
        // this same button.
        Button chapterBack = Btn("Back", chapter.transform, () => switcher.OnReSwitch(1));
        chapter.AddComponent<CloseButton>().m_closeBtn = chapterBack;
        controller.m_textChapterHintCount = Txt("HintCount", chapter.transform);

        // Level: the scrolled list of rows of five levels.
        ScrollViewAdapter adapter = level.AddComponent<ScrollViewAdapter>();
        level.AddComponent<CanvasLevel>();
        Btn("Editor", level.transform, level.GetComponent<CanvasLevel>().OnGoToEditor);
        adapter.m_scrollView = Obj("Scroll", level.transform).AddComponent<ScrollRect>();
        adapter.m_contents = Obj("Content", adapter.m_scrollView.transform).GetComponent<RectTransform>();
        adapter.m_scrollView.content = adapter.m_contents;
        adapter.m_prefab = BuildLevelRow();
        ScrollViewAdapter.ListParams listParams = new ScrollViewAdapter.ListParams();
        listParams.scrollRect = adapter.m_scrollView;
        listParams.content = adapter.m_contents;
        listParams.m_itemPrefab = adapter.m_prefab.GetComponent<RectTransform>();
        listParams.contentSpacing = 10f;
        listParams.contentPadding = new RectOffset();
        // m_params is a non-public instance field, filled by reflection once the ListParams are
        // complete. If GetField finds no such field it returns null, and SetValue then throws.
        typeof(ScrollViewAdapter).GetField("m_params", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(adapter, listParams);

        // Game: the play screen over the board.
        GameManager gameManager = BuildGameManager(game, board);
        gameManager.m_materialFoot = new Material { name = "FootPrint" };
        gameManager.m_materialLine = new Material { name = "Line" };
        // The timer object is shared: its Text belongs to GameManager, while TileManager keeps the
        // object and its Animator, which starts disabled.
        GameObject timer = Obj("Timer", game.transform, false);
        gameManager.m_textTimer = timer.AddComponent<Text>();
        board.m_timer = timer;
        board.m_timeAnimator = timer.AddComponent<Animator>();
        board.m_timeAnimator.enabled = false;
        gameManager.m_joyPad = Obj("JoyPad", game.transform, false, "JoyPad");
        Btn("Left", gameManager.m_joyPad.transform, gameManager.OnJoyPadLeft);
        Btn("Right", gameManager.m_joyPad.transform, gameManager.OnJoyPadRight);
        Btn("Up", gameManager.m_joyPad.transform, gameManager.OnJoyPadUp);
        Btn("Down", gameManager.m_joyPad.transform, gameManager.OnJoyPadDown);
        // Can is built without a parent and handed to Player.Asset, like the tile and row prefabs.
        gameManager.m_objCan = Player.Asset(Img("Can", null).gameObject);

        // HUD.
        RectTransform hudBottom = Obj("Bottom", hud.transform).GetComponent<RectTransform>();
        // BackToLevel starts inactive and BackToChapter active; a click on BackToLevel swaps them,
        // then calls board.BackToLevel.
        Button backToLevel = Btn("BackToLevel", hudBottom, null, false);
        Button backToChapter = Btn("BackToChapter", hudBottom, () => switcher.OnReSwitch(2));
        // As the result and fail popups' Back: the level list then offers the way back to the chapters.
        backToLevel.onClick.AddListener(() =>
        {
            backToLevel.gameObject.SetActive(false);
            backToChapter.gameObject.SetActive(true);
            board.BackToLevel();
        });
        controller.m_btnBackToLevel = backToLevel.gameObject;
        controller.m_btnBackToChapter = backToChapter.gameObject;
        Btn("Hint", hudBottom, board.ShowHint);
        Btn("Setting", hudBottom, controller.ShowSetting);
        controller.m_textMainHintCount = Txt("HintCount", hudBottom);
        // LevelBg starts hidden and the Level text is its child, so the text shows only with its
        // background.
        controller.m_mainTextLevelBg = Img("LevelBg", hud.transform, false).gameObject;
        controller.m_textLevel = Txt("Level", controller.m_mainTextLevelBg.transform);
        // One hidden badge per GameMode, named ModeNormal, ModeDark and ModeTime, in enum order.
        controller.m_modeObjects = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            controller.m_modeObjects[i] = Img("Mode" + pageNames[i], hud.transform, false).gameObject;
        }
        level.AddComponent<CloseButton>().m_closeBtn = backToChapter;
        game.AddComponent<CloseButton>().m_closeBtn = backToLevel;

        // Art the scripts hand around.
        controller.m_mainCamera = camera;
        controller.m_house = new Sprite("House");
        controller.m_endHouse = new Sprite("EndHouse");
        controller.m_rookieFaces = new Sprite[] { new Sprite("RookieFace") };
        controller.m_completeSprites = new Sprite[] { new Sprite("Complete") };
        // Five themes whose camera colours differ only in red, 0 to 0.4 in steps of 0.1, with
        // green and blue at 0.5.
        controller.m_themes = new ThemeSetting[5];
        for (int i = 0; i < 5; i++)
        {
            controller.m_themes[i] = new ThemeSetting();
            controller.m_themes[i].m_cameraColor = new Color(0.1f * i, 0.5f, 0.5f);
        }

        AdsManager ads = Obj("AdsManager", null).AddComponent<AdsManager>();
        ads.adsPivot = Obj("AdsPivot", null).GetComponent<RectTransform>();
        ads.uiCamera = camera;
        ads.bottomItems = new List<RectTransform> { titleBottom, hudBottom };

        GameObject indicatorObject = Obj("Indicator", null);
        Indicator indicator = indicatorObject.AddComponent<Indicator>();
        indicator.canvas = indicatorObject.AddComponent<Canvas>();
        indicator.indicator = Obj("Spinner", indicatorObject.transform);
        indicator.imgBlack = Img("Black", indicator.indicator.transform);
        // Fade starts inactive; the Spinner holds the Black image.
        indicator.imgFade = Img("Fade", indicatorObject.transform, false);

        Obj("Resolution", null).AddComponent<SetResolution>();
        GameObject eventSystem = Obj("EventSystem", null);
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<EventSystemDragModifier>();

        // The back key closes the top popup first, then goes back a screen, else opens Exit.
        BackKeyController backKey = Obj("BackKey", null).AddComponent<BackKeyController>();
        // The list holds the popup roots from Exit down to Tutorial, then the Chapter, Level and
        // Game canvases, then Exit again.
        backKey.m_objects = new List<BackKeyPop>();
        PopupClose[] popups = { exit, review, noAds, ixrera, shop, adBonus, dailyBonus, pause, setting, result, fail, tutorial };
        foreach (PopupClose popup in popups)
        {
            backKey.m_objects.Add(new BackKeyPop { m_object = popup.transform.parent.gameObject });
        }
        foreach (GameObject canvas in new[] { chapter, level, game })
        {
            backKey.m_objects.Add(new BackKeyPop { m_object = canvas, m_isCanvas = true });
        }
        // Exit's root appears twice: once as a popup to close, once as the entry flagged
        // m_isExitGame.
        backKey.m_objects.Add(new BackKeyPop { m_object = exit.transform.parent.gameObject, m_isExitGame = true });

        // The buttons' sound and analytics, with the button's name as the event: a popup's buttons click and
        // log under Popup (the promo popup's under InHouse), the chapter screen's, the HUD's and the level
        // list's log under their screen.
        foreach (PopupClose popup in popups)
        {
            // The button's name is ignored here: every button of the popup, including its Close,
            // plays "Button".
            OnEachClick(popup.gameObject, name => popup.OnPlaySound("Button"));
            // The promo popup logs through OnLogEventInHouse, and every other popup through
            // OnLogEventPopup.
            OnEachClick(popup.gameObject, popup == ixrera ? popup.OnLogEventInHouse : popup.OnLogEventPopup);
        }
        // Chapter buttons log under the chapter screen, while the HUD's and the level list's
        // buttons share the main logger.
        OnEachClick(chapter, controller.OnChapterButtonLogEvent);
        OnEachClick(hud, controller.OnMainButtonLogEvent);
        OnEachClick(level, controller.OnMainButtonLogEvent);
    }

    static SoundManager BuildSound()
    {
        SoundManager sound = Obj("SoundManager", null).AddComponent<SoundManager>();
        sound.m_bgSound = Obj("Bg", sound.transform).AddComponent<AudioSource>();
        sound.m_fxSound = Obj("Fx", sound.transform).AddComponent<AudioSource>();
        sound.m_fxSound2 = Obj("Fx2", sound.transform).AddComponent<AudioSource>();
        // The clip arrays keep the order given, so code that picks clips by index depends on it.
        sound.m_bgAudioClips = Clips("MainBg", "NormalBg", "DarkBg", "TimeBg");
        sound.m_fxAudioClips = Clips("Step", "Hint", "Button", "Switch1", "Switch2", "WinFx", "FailFx");
        return sound;
    }

    // The board: the tile pool's parent, the mouse (Start) and the end house (End).
    static TileManager BuildBoard(Camera camera)
    {
        TileManager board = Obj("Board", null).AddComponent<TileManager>();
        board.m_camera = camera;
        // Size 5 matches the editor's initial "Horizontal 5" label.
        board.m_boardSize = 5;
        board.m_maxBoardSize = 50;
        board.m_maxLines = 3;
        board.m_tileParent = Obj("Tiles", board.transform).transform;
        board.m_tileParent.gameObject.AddComponent<GridLayoutGroup>();
        // m_tileObject is the Tile prefab from BuildTile, and m_tileParent carries the
        // GridLayoutGroup.
        board.m_tileObject = BuildTile();
        Image shadow = Img("Shadow", board.transform, false);
        shadow.material = new Material();
        board.m_shadowBg = shadow.gameObject;

        // Start is the mouse and starts inactive; Host's board listing draws @ on the tile that
        // becomes its parent.
        GameObject start = Obj("Start", board.transform, false);
        Mouse mouse = start.AddComponent<Mouse>();
        mouse.m_left = Img("ArrowLeft", start.transform, false).gameObject;
        mouse.m_right = Img("ArrowRight", start.transform, false).gameObject;
        mouse.m_top = Img("ArrowUp", start.transform, false).gameObject;
        mouse.m_bottom = Img("ArrowDown", start.transform, false).gameObject;
        mouse.m_rookie = Img("Rookie", start.transform).transform;
        mouse.m_reverseMask = Img("ReverseMask", start.transform, false).gameObject;
        mouse.m_endReverseMask = Img("EndReverseMask", start.transform, false).gameObject;
        board.m_start = start.transform;
        board.m_end = Obj("End", board.transform, false).transform;
        return board;
    }

    // The play controller with its trails; the end house sits on End.
    static GameManager BuildGameManager(GameObject go, TileManager board)
    {
        GameManager gameManager = go.AddComponent<GameManager>();
        go.AddComponent<BoxCollider2D>();
        // The end house image is a child of End, so it moves with End.
        gameManager.m_imageEndHouse = Img("EndHouse", board.m_end);
        gameManager.m_imageComplete = Img("Complete", go.transform, false);
        gameManager.m_lineRenderer = Obj("Trail", go.transform).AddComponent<LineRenderer>();
        // Trail2 starts inactive, and Host lists it only while it is active.
        gameManager.m_lineRenderer2 = Obj("Trail2", go.transform, false).AddComponent<LineRenderer>();
        return gameManager;
    }

    // Tile prefab: its walls are listed Left, Right, Up, Down.
    static GameObject BuildTile()
    {
        GameObject tile = Obj("Tile", null);
        tile.AddComponent<Image>();
        Tile script = tile.AddComponent<Tile>();
        script.m_imageWall = new List<Image>();
        // The tag order puts the wall images in Left, Right, Up, Down order, the same as side
        // indexes 0 to 3 that Host reads from m_isWall.
        foreach (string tag in new[] { "LeftB", "RightB", "TopB", "BottomB" })
        {
            GameObject wall = Obj(tag, tile.transform, true, tag);
            script.m_imageWall.Add(wall.AddComponent<Image>());
        }
        return Player.Asset(tile);
    }

    // Level row prefab: five level cells; the third carries the banner border.
    static GameObject BuildLevelRow()
    {
        GameObject row = Obj("Row", null);
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(750f, 200f);
        for (int i = 0; i < 5; i++)
        {
            // Cells are named "Cell 1" to "Cell 5", and each button also calls its LevelCell's
            // PlaySound.
            Button button = Btn("Cell " + (i + 1), row.transform, null);
            LevelCell cell = button.gameObject.AddComponent<LevelCell>();
            button.onClick.AddListener(cell.PlaySound);
            cell.m_btnLevel = button;
            cell.m_textLevel = Txt("Number", button.transform);
            cell.m_imageLock = Img("Lock", button.transform, false);
            cell.m_imageComplete = Img("Complete", button.transform, false);
            cell.m_boarderBanner = Img("Banner", button.transform, false);
        }
        return Player.Asset(row);
    }

    static PopupSetting SettingPopup(string name)
    {
        PopupSetting setting = Popup<PopupSetting>(name);
        setting.m_toggleSound = Tgl("Sound", setting.transform);
        setting.m_toggleFx = Tgl("Effects", setting.transform);
        setting.m_toggleJoyPad = Tgl("JoyPad", setting.transform);
        setting.m_toggleFootPrint = Tgl("FootPrint", setting.transform);
        setting.m_toggleLine = Tgl("Line", setting.transform);
        // Footprint and Line share one ToggleGroup per settings popup, so Pause and Setting each
        // have their own group.
        ToggleGroup prints = setting.gameObject.AddComponent<ToggleGroup>();
        setting.m_toggleFootPrint.group = prints;
        setting.m_toggleLine.group = prints;
        return setting;
    }
    #endregion

    #region Editor
    /// <summary>
    /// Reuses the sound, controller and board builders. The MazeGenerator sits on the board object,
    /// and the GameManager on a plain Game object that has no Canvas.
    /// </summary>
    static void BuildEditor()
    {
        Camera camera = Obj("Main Camera", null).AddComponent<Camera>();
        BuildSound();
        Obj("ObjectController", null).AddComponent<ObjectController>();
        TileManager board = BuildBoard(camera);
        MazeGenerator generator = board.gameObject.AddComponent<MazeGenerator>();

        GameObject game = Obj("Game", null);
        GameManager gameManager = BuildGameManager(game, board);

        GameObject ui = Screen("EditorUI", true);
        CanvasMain canvasMain = ui.AddComponent<CanvasMain>();
        canvasMain.m_textBoardSize = Txt("BoardSize", ui.transform, "Horizontal 5");
        canvasMain.m_textMapCount = Txt("MapCount", ui.transform, "000");
        canvasMain.m_btnPrev = Btn("Prev", ui.transform, null);
        canvasMain.m_btnNext = Btn("Next", ui.transform, null);
        canvasMain.m_btnSave = Btn("Save", ui.transform, canvasMain.SaveMap);
        Btn("Generate", ui.transform, generator.MakeMaze);
        // SelectTile gets the TileType value as an int: 1 for Start, 2 for End.
        Btn("Start", ui.transform, () => canvasMain.SelectTile((int)TileType.Start));
        Btn("End", ui.transform, () => canvasMain.SelectTile((int)TileType.End));
        Btn("Reset", ui.transform, gameManager.Reset);
        Btn("Export", ui.transform, canvasMain.SaveFile);
        Btn("Home", ui.transform, canvasMain.OnGoToHome);
        canvasMain.m_panelLoading = Img("Loading", ui.transform, false).gameObject;

        // The Load popup, instantiated under the editor's canvas at each opening.
        GameObject loadPopup = Player.Asset(Screen("LoadPopup", true));
        GameObject panel = Obj("Panel", loadPopup.transform);
        PopupLoad popupLoad = panel.AddComponent<PopupLoad>();
        popupLoad.m_btnDelete = Btn("Delete", panel.transform, null);
        popupLoad.m_btnClose = Btn("Close", panel.transform, null);
        popupLoad.m_scrollContents = Obj("List", panel.transform).transform;
        canvasMain.m_btnLoad = Btn("Load", ui.transform, () => Object.Instantiate(loadPopup).transform.SetParent(ui.transform, false));
    }

    // The Load popup's row, loaded with Resources.Load<GameObject>("Prefab/Editor/Image-List").
    static GameObject BuildImageList()
    {
        // Nothing keeps this row; Register hands the builder to Player under the Resources path.
        GameObject row = Obj("Image-List", null);
        LoadList list = row.AddComponent<LoadList>();
        list.m_toggle = Tgl("Check", row.transform);
        list.m_btnLoad = Btn("Load", row.transform, null);
        list.m_textMapName = Txt("Name", row.transform);
        return row;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// The parent is set with worldPositionStays false, and the tag is applied before SetActive.
    /// active defaults to true; an inactive object stays inactive whatever its parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A Canvas on the object makes Host's Show list it among the screens while it is active.
    /// </summary>
    static GameObject Screen(string name, bool active)
    {
        GameObject go = Obj(name, null, active);
        go.AddComponent<Canvas>();
        return go;
    }

    /// <summary>
    /// The root starts inactive. Its Panel child holds T and a CloseButton whose button calls
    /// popup.Close.
    /// </summary>
    static T Popup<T>(string name) where T : PopupClose
    {
        GameObject root = Screen(name, false);
        GameObject panel = Obj("Panel", root.transform);
        T popup = panel.AddComponent<T>();
        panel.AddComponent<CloseButton>().m_closeBtn = Btn("Close", panel.transform, popup.Close);
        return popup;
    }

    static Image Img(string name, Transform parent, bool active = true)
    {
        return Obj(name, parent, active).AddComponent<Image>();
    }

    static Text Txt(string name, Transform parent, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every button gets an Image beside it. A null onClick leaves no listener, for buttons that
    /// only fill a field or are wired later.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        GameObject go = Obj(name, parent, active);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    // Every button under root, active or not, also calls onClick with its own name.
    static void OnEachClick(GameObject root, UnityAction<string> onClick)
    {
        foreach (Button button in root.GetComponentsInChildren<Button>(true))
        {
            // Copied to a local so each listener passes its own button's name; inactive buttons
            // are included, but buttons created after this call are not.
            string name = button.name;
            button.onClick.AddListener(() => onClick(name));
        }
    }

    static Toggle Tgl(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        return go.AddComponent<Toggle>();
    }

    static AnimatorCallback Animated(GameObject go, params AnimationClip[] clips)
    {
        // The controller is built from the given clips in order, and the AnimatorCallback is what
        // callers keep.
        go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(clips);
        return go.AddComponent<AnimatorCallback>();
    }

    static AudioClip[] Clips(params string[] names)
    {
        AudioClip[] clips = new AudioClip[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // One named AudioClip per name, at the same index.
            clips[i] = new AudioClip(names[i]);
        }
        return clips;
    }
    #endregion
}
