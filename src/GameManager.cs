/*
 * Drives one maze level: a piece on a grid of tiles slides in a chosen direction along corridors
 * until it meets a junction, a dead end, the grid edge or the End tile, leaving a LineRenderer
 * trail behind it. Swipes, the on-screen joypad and arrow or WASD keys all lead to MoveMouse,
 * which first plans the whole slide by advancing m_distTile through m_tiles and then plays it back
 * as one DOTween sequence of rotate-and-move steps. MoveHint replays a given list of tiles in the
 * same way. m_isMoving is set before a slide starts and cleared 0.1 s after its sequence ends, so
 * input is ignored while a slide plays. GameStart must run before any move, since it loads m_tiles
 * and sets m_mouse and m_distTile; Time mode adds a countdown that ends the level with a fail
 * popup, and reaching End records progress and saves it.
 */
using UnityEngine;
using System.Collections;
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using SwipeDirection = HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection;

/// <summary>
/// Singleton component; other scripts reach it through Instance.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; a later instance does not replace it.
    /// </summary>
    static GameManager m_instance;
    public static GameManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Rows of tiles indexed [y][x], with y growing upward because Up adds (0,1). It is filled from
    /// TileManager in GameStart. Rows may differ in length, so bounds checks use each row's own
    /// Count.
    /// </summary>
    List<List<Tile>> m_tiles = new List<List<Tile>>();
    public Image m_imageEndHouse;
    public Image m_imageComplete;
    public LineRenderer m_lineRenderer;
    public LineRenderer m_lineRenderer2;
    public Material m_materialFoot;
    public Material m_materialLine;

    /// <summary>
    /// Seconds per one-tile step, so a slide of 5 tiles at 0.2 takes about 1 s plus the instant
    /// rotations.
    /// </summary>
    public float m_moveDuration = 0.2f;
    /// <summary>
    /// Seconds allowed in Time mode; set in GameStart and read by Timer.
    /// </summary>
    float m_limitedTime = 0;
    /// <summary>
    /// The sequence that is playing a slide, a hint or the wait before a hint; kept so that time-up
    /// and RemoveFootPrint can kill it.
    /// </summary>
    Sequence m_seq;
    public Text m_textTimer;

    /// <summary>
    /// Input gate: every move entry point returns while this is true. It is set before a slide,
    /// during the 0.5 s before a countdown and after time runs out, and it is cleared 0.1 s after a
    /// slide ends.
    /// </summary>
    [HideInInspector]
    public bool m_isMoving;
    /// <summary>
    /// True only for the first pass of MoveMouse's walk after a player picks a direction, so that
    /// the slide leaves a junction in the chosen direction instead of stopping there.
    /// </summary>
    bool m_selectedDirection;

    /// <summary>
    /// The three direction lists are parallel by index: 0 Left, 1 Right, 2 Up, 3 Down.
    /// Tile.m_isWall uses the same order, since every loop indexes both with the same i.
    /// </summary>
    List<SwipeDirection> m_dirList = new List<SwipeDirection>()
    {
        SwipeDirection.Left,
        SwipeDirection.Right,
        SwipeDirection.Up,
        SwipeDirection.Down
    };

    /// <summary>
    /// Grid offset (x, y) for each direction index; Up is y+1 and Down is y-1.
    /// </summary>
    List<Vector2> m_dirPos = new List<Vector2>()
    {
        new Vector2(-1,0),
        new Vector2(1,0),
        new Vector2(0,1),
        new Vector2(0,-1)
    };

    /// <summary>
    /// Index of the opposite direction: Left 0 and Right 1 swap, and so do Up 2 and Down 3, so
    /// m_reversDirIndex[2] is 3.
    /// </summary>
    List<int> m_reversDirIndex = new List<int>()
    {
        1,0,3,2
    };

    /// <summary>
    /// Pointer position from the previous joypad drag event, in a 750×1334 reference space.
    /// </summary>
    Vector2 m_prevPos = new Vector2();
    public GameObject m_joyPad;
    /// <summary>
    /// True while this component is enabled.
    /// </summary>
    public static bool s_isActive = false;

    List<Vector3> m_linePosHist = new List<Vector3>();
    /// <summary>
    /// The moving piece; it starts as TileManager's start object and is reparented onto each tile
    /// it stops on.
    /// </summary>
    Transform m_mouse;
    Vector2 m_startPos;
    /// <summary>
    /// The tile the piece is on, or, once a slide is planned, the tile the slide will end on. It is
    /// updated before the animation plays.
    /// </summary>
    Tile m_distTile;
    /// <summary>
    /// Whether the EasyTouch handlers are subscribed; SetEasyTouch checks it so the handlers are
    /// never added twice.
    /// </summary>
    bool m_touchEnable = false;
    public GameObject m_objCan;
    public float m_durationOfCan = 0.5f;
    /// <summary>
    /// Marker placed on the last tile of a hint; destroyed when the hint's sequence ends.
    /// </summary>
    GameObject m_distCan;

    public virtual void Awake()
    {
        // Only the first instance registers; a later one keeps running, but Instance still returns
        // the first.
        if (m_instance == null)
        {
            m_instance = this;
        }
    }

    /// <summary>
    /// Reapplies the trail material and joypad settings each time the object is enabled.
    /// </summary>
    void OnEnable()
    {
        SetFootPrint();
        SetJoyPad();
        s_isActive = true;

    }

    /// <summary>
    /// Hides the joypad whenever this component is disabled and clears s_isActive.
    /// </summary>
    void OnDisable()
    {
        if(m_joyPad != null)
        {
            m_joyPad.SetActive(false);
        }
        
        s_isActive = false;
    }

    /// <summary>
    /// Picks the trail material from the footprint setting. If the matching material is unassigned,
    /// the renderer keeps its current one. Only the first trail is changed.
    /// </summary>
    public void SetFootPrint()
    {
        if (GameData.Instance.IsFootPrint)
        {
            if(m_materialFoot != null)
            {
                m_lineRenderer.material = m_materialFoot;
            }
        }
        else
        {
            if (m_materialLine != null)
            {
                m_lineRenderer.material = m_materialLine;
            }
        }
    }

    public void SetJoyPad()
    {
        // Does nothing while this GameObject is inactive, so the joypad stays hidden until
        // OnEnable calls this again.
        if (m_joyPad != null && gameObject.activeSelf)
        {
            if (GameData.Instance.IsJoyPad)
            {
                m_joyPad.SetActive(true);
            }
            else
            {
                m_joyPad.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Starts the level only when TileManager's start and end objects are both active; otherwise
    /// only the first-time tutorial check at the end runs. Replay calls this as well, so each step
    /// here also undoes state left by an earlier attempt.
    /// </summary>
    public void GameStart()
    {
        if (TileManager.Instance.m_start.gameObject.activeSelf && TileManager.Instance.m_end.gameObject.activeSelf)
        {
            if(Static.s_gameMode == GameMode.Normal)
            {
                // The chapter is shown counting from 1 and the level is padded to four digits:
                // chapter index 0 and level 7 give "Start 1_0007".
                if (ObjectController.Instance != null)
                    ObjectController.Instance.LogEventGAv4ForLevel("Normal Level", string.Format("Start {0}_{1:0000}", Static.s_selectedChapter + 1, Static.s_selectdLevel));
            }
            else if(Static.s_gameMode == GameMode.DarkMode)
            {
                if (ObjectController.Instance != null)
                    ObjectController.Instance.LogEventGAv4ForLevel("Dark Level", string.Format("Start {0}_{1:0000}", Static.s_selectedChapter + 1, Static.s_selectdLevel));
            }
            else if(Static.s_gameMode == GameMode.Time)
            {
                if (ObjectController.Instance != null)
                    ObjectController.Instance.LogEventGAv4ForLevel("Time Level", string.Format("Start {0}_{1:0000}", Static.s_selectedChapter + 1, Static.s_selectdLevel));
            }

            // Tiles, the gate and the trail from any earlier attempt are reset before the grid is
            // read again.
            TileManager.Instance.Replay();
            m_isMoving = false;
            m_lineRenderer.positionCount = 0;
            m_lineRenderer.sortingLayerName = "Game";
            m_lineRenderer.sortingOrder = 0;
            m_linePosHist.Clear();
            m_tiles = TileManager.Instance.m_tiles;
			
			if(Static.s_gameMode == GameMode.DarkMode)
            {
                // Dark mode draws a second trail one sorting step above the first; the other modes
                // hide it.
                m_lineRenderer2.gameObject.SetActive(true);
                m_lineRenderer2.positionCount = 0;
                m_lineRenderer2.sortingLayerName = "Game";
                m_lineRenderer2.sortingOrder = 1;
            }
            else
            {
                m_lineRenderer2.gameObject.SetActive(false);

                if(Static.s_gameMode == GameMode.Time)
                {
                    if(m_textTimer != null)
                    {
                        // The limit is the first row's width times 6 seconds. For 8 columns that
                        // is 48 s, shown as 48 with 00 in small text; for 12 columns it is 72 s,
                        // so min 1 and sec 12 give "1:12" followed by 00.
                        m_limitedTime = m_tiles[0].Count * 6; //6초에 한칸씩
                        float seconds = m_limitedTime;
                        int min = (int)seconds / 60;
                        int sec = (int)seconds % 60;
                        if (min == 0)
                        {
                            m_textTimer.text = string.Format("{0}:<size=30>{1:00}</size> ", sec, 0);
                        }
                        else
                        {
                            m_textTimer.text = string.Format("{0}:{1:00}:<size=30>{2:00}</size> ", min, sec, 0);
                        }

                        // Input is blocked for the 0.5 s before the countdown starts. The
                        // coroutine is started by name so that StopCoroutine("Timer") can stop it
                        // on a win, and here the countdown of a replayed attempt.
                        StopCoroutine("Timer");
                        m_isMoving = true;
                        DOVirtual.DelayedCall(0.5f, () =>
                        {
                            m_isMoving = false;
                            TileManager.Instance.TimerStart();
                            StartCoroutine("Timer");
                        });
                    }
                }
            }

            TileManager.Instance.EraseHint();
            Static.s_selectedTile = TileType.None;
            m_imageEndHouse.sprite = ObjectController.Instance.m_endHouse;
            // Random.Range with int arguments excludes the upper bound, so every index into the
            // completion sprites is valid.
            int spriteIndex = Random.Range(0, ObjectController.Instance.m_completeSprites.Length);
            m_imageComplete.sprite = ObjectController.Instance.m_completeSprites[spriteIndex];
            m_imageComplete.gameObject.SetActive(false);
            // The piece starts on TileManager's start object. Its parent's Tile supplies the grid
            // position that selects m_distTile.
            m_mouse = TileManager.Instance.m_start;
            m_mouse.GetComponent<Mouse>().m_rookie.GetComponent<Image>().enabled = true;
            m_startPos = m_mouse.parent.GetComponent<Tile>().m_pos;
            m_distTile = m_tiles[(int)m_startPos.y][(int)m_startPos.x];
            // Touch handling moves from TileManager to this class for the level.
            TileManager.Instance.SetEasyTouch(false);
            SetEasyTouch(true);

            // The arrows show every open side of the start tile, because there is no heading yet
            // to exclude.
            List<SwipeDirection> directions = new List<SwipeDirection>();
            for (int i = 0; i < m_distTile.m_isWall.Count; i++)
            {
                if (!m_distTile.m_isWall[i])
                {
                    directions.Add(m_dirList[i]);
                }
            }
            m_mouse.GetComponent<Mouse>().SetArrow(directions);
        }

        // Runs whether or not the level started: a first-time player gets both tutorial steps
        // reset and the tutorial popup shown.
        if(GameData.Instance.IsFirstTime)
        {
            GameData.Instance.IsDoneTutorial1 = false;
            GameData.Instance.IsDoneTutorial2 = false;
            if(ObjectController.Instance.m_popupTutorial != null)
            {
                ObjectController.Instance.m_popupTutorial.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Counts whole seconds in timeChecker and uses dtSum, which falls by frame time from 0.99 to
    /// below 0, as the hundredths shown in small text. The first pass already drives dtSum
    /// negative, so timeChecker reaches 1 at once. With a 48 s limit the display starts near 47:99
    /// and reaches 0 seconds at timeChecker 48, and the tick to 49 zeroes it and ends the loop.
    /// About 48 roughly one-second ticks pass in all.
    /// </summary>
    IEnumerator Timer()
    {
        float timeChecker = 0;
        float dtSum = 0;
        float remainTime = m_limitedTime;
        int min = (int)remainTime / 60;
        int sec = (int)remainTime % 60;
        while (m_limitedTime >= timeChecker)
        {
            // dtSum counts down within the current second.
            dtSum -= Time.deltaTime;
            
            if (dtSum < 0)
            {
                // A new second starts: the fraction resets and minutes and seconds are recomputed
                // from what remains, so 72 s left gives 1 and 12.
                dtSum = 0.99f;
                timeChecker++;

                remainTime = m_limitedTime - timeChecker;
                min = (int)remainTime / 60;
                sec = (int)remainTime % 60;
            }

            // Past the limit the display is forced to zero for the last frame before the loop
            // exits.
            if(m_limitedTime < timeChecker)
            {
                min = 0;
                sec = 0;
                dtSum = 0;
            }

            if (min == 0)
            {
                m_textTimer.text = string.Format("{0}:<size=30>{1:00}</size> ", sec, (dtSum * 100f));
            }
            else
            {
                m_textTimer.text = string.Format("{0}:{1:00}:<size=30>{2:00}</size> ", min, sec, (dtSum * 100f));
            }

            // Updates about once a frame, because a WaitForSeconds cannot resume before the next
            // frame.
            yield return new WaitForSeconds(0.01f);
            
        }
        TileManager.Instance.TimerStop();
        // Time is up: the walk under way stops and input stays blocked until the level starts
        // again.
        m_isMoving = true;
        // Only a slide that has a sequence is killed and the joypad shown again; a killed slide
        // leaves the piece wherever its tween had reached.
        if (m_seq != null)
        {
            m_seq.Kill();
            SetJoyPad();
        }

        // The fail popup shows the current level number.
        if (ObjectController.Instance != null)
        {
            if (ObjectController.Instance.m_popupGameFail != null)
            {
                ObjectController.Instance.m_popupGameFail.SetActive(true);
                ObjectController.Instance.m_popupGameFail.transform.GetChild(0).GetComponent<PopupFail>().m_textLevel.text = string.Format("Level {0}", Static.s_selectdLevel);
            }
        }
    }

    /// <summary>
    /// True when pos names an existing cell: y picks the row, and x must lie inside that row's own
    /// length.
    /// </summary>
    bool IsInside(Vector2 pos)
    {
        return pos.y >= 0 && pos.y < m_tiles.Count && pos.x >= 0 && pos.x < m_tiles[(int)pos.y].Count;
    }

    /// <summary>
    /// Returns early when touch is already in the requested state, so a second enable cannot add
    /// every handler again and make each gesture run twice.
    /// </summary>
    void SetEasyTouch(bool isEnable)
    {
        if (m_touchEnable == isEnable)
            return;

        m_touchEnable = isEnable;
        if (isEnable)
        {
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_DragStart += OnDragStart;
            EasyTouch.On_Drag += OnDrag;
            EasyTouch.On_DragEnd += OnDragEnd;
            EasyTouch.On_TouchUp += OnTouchUp;
        }
        else
        {
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_DragStart -= OnDragStart;
            EasyTouch.On_Drag -= OnDrag;
            EasyTouch.On_DragEnd -= OnDragEnd;
            EasyTouch.On_TouchUp -= OnTouchUp;
        }
    }

    public void OnTouchStart(Gesture g)
    {
        
    }

    /// <summary>
    /// A drag that starts on the joypad records its position, scaled to the 750×1334 space, as the
    /// base for the deltas in OnDrag.
    /// </summary>
    public void OnDragStart(Gesture g)
    {
        if (g == null)
            return;

        if (g.pickedObject != null && g.pickedObject.CompareTag("JoyPad"))
        {
            m_prevPos = new Vector2(g.NormalizedPosition().x * 750, g.NormalizedPosition().y * 1334);

            return;
        }
    }

    public void OnDrag(Gesture g)
    {
        if (g == null)
            return;

        // Dragging the joypad moves it by the pointer delta, clamped to x in [-450, 450] and y in
        // [-450, 550]. From (400, 500) with a delta of (80, 90) it would reach (480, 590) and is
        // clamped to (450, 550).
        if (g.pickedObject != null && g.pickedObject.CompareTag("JoyPad"))
        {
            var obj = g.pickedObject;
            var curPos = new Vector2(g.NormalizedPosition().x * 750, g.NormalizedPosition().y * 1334);
            var del = curPos - m_prevPos;
            del = obj.GetComponent<RectTransform>().anchoredPosition + del;
            if(del.x <= -450)
            {
                del = new Vector2(-450, del.y);
            }
            else if(del.x >= 450)
            {
                del = new Vector2(450, del.y);
            }

            if(del.y <= -450)
            {
                del = new Vector2(del.x, -450);
            }
            else if (del.y >= 550)
            {
                del = new Vector2(del.x, 550);
            }

            obj.GetComponent<RectTransform>().anchoredPosition = del;
            // m_prevPos advances on every event, so each delta covers only the movement since the
            // last event.
            m_prevPos = curPos;
        }
        else
        {
            // Otherwise the drag is a swipe on the board, which is ignored while a slide plays.
            if (m_isMoving)
            {
                return;
            }

            // Until tutorial step 1 is done, only an Up swipe counts; until step 2 is done, only
            // Down; after that any of the four. Each swipe also needs Mouse.IsMovableDirection to
            // allow it.
            if (!GameData.Instance.IsDoneTutorial1)
            {
                if (g.swipe == SwipeDirection.Up)
                {
                    if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null &&
                        m_mouse.GetComponent<Mouse>().IsMovableDirection(g.swipe))
                    {
                        // Step 1 switches the tutorial animation to its empty state as the first
                        // move begins.
                        ObjectController.Instance.m_popupTutorial.transform.GetChild(0).GetComponent<Animator>().Play("Tutorial - Empty");
                        m_isMoving = true;
                        m_selectedDirection = true;
                        m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
                        MoveMouse(g.swipe);
                    }
                }
            }
            else if (!GameData.Instance.IsDoneTutorial2)
            {
                if (g.swipe == SwipeDirection.Down)
                {
                    if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null &&
                        m_mouse.GetComponent<Mouse>().IsMovableDirection(g.swipe))
                    {
                        m_isMoving = true;
                        m_selectedDirection = true;
                        m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
                        MoveMouse(g.swipe);
                    }
                }
            }
            else
            {
                // Any other swipe value is ignored.
                if (g.swipe == SwipeDirection.Left || g.swipe == SwipeDirection.Right ||
                g.swipe == SwipeDirection.Up || g.swipe == SwipeDirection.Down)
                {
                    if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null &&
                        m_mouse.GetComponent<Mouse>().IsMovableDirection(g.swipe))
                    {
                        // The order matters: the gate closes, the direction is marked as chosen
                        // for MoveMouse's first pass, and the arrows are hidden before the slide
                        // is planned.
                        m_isMoving = true;
                        m_selectedDirection = true;
                        m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
                        MoveMouse(g.swipe);
                    }
                }
            }
        }
    }

    public void OnDragEnd(Gesture g)
    {
       
    }

    public void OnTouchUp(Gesture g)
    {
        
    }

    /// <summary>
    /// The joypad buttons and the keys in Update call these four handlers; each repeats the gated
    /// move used for swipes, without the tutorial's direction limits.
    /// </summary>
    public void OnJoyPadLeft()
    {
        if (m_isMoving)
        {
            return;
        }

        if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null && m_mouse.GetComponent<Mouse>().IsMovableDirection(SwipeDirection.Left))
        {
            m_isMoving = true;
            m_selectedDirection = true;
            m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
            MoveMouse(SwipeDirection.Left);
        }
    }

    /// <summary>
    /// Same gated move as OnJoyPadLeft, heading Right.
    /// </summary>
    public void OnJoyPadRight()
    {
        if (m_isMoving)
        {
            return;
        }

        if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null && m_mouse.GetComponent<Mouse>().IsMovableDirection(SwipeDirection.Right))
        {
            m_isMoving = true;
            m_selectedDirection = true;
            m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
            MoveMouse(SwipeDirection.Right);
        }
    }

    /// <summary>
    /// Same gated move as OnJoyPadLeft, heading Up.
    /// </summary>
    public void OnJoyPadUp()
    {
        if (m_isMoving)
        {
            return;
        }

        if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null && m_mouse.GetComponent<Mouse>().IsMovableDirection(SwipeDirection.Up))
        {
            m_isMoving = true;
            m_selectedDirection = true;
            m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
            MoveMouse(SwipeDirection.Up);
        }
    }

    /// <summary>
    /// Same gated move as OnJoyPadLeft, heading Down.
    /// </summary>
    public void OnJoyPadDown()
    {
        if (m_isMoving)
        {
            return;
        }

        if (m_mouse != null && m_mouse.GetComponent<Mouse>() != null && m_mouse.GetComponent<Mouse>().IsMovableDirection(SwipeDirection.Down))
        {
            m_isMoving = true;
            m_selectedDirection = true;
            m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
            MoveMouse(SwipeDirection.Down);
        }
    }

    /// <summary>
    /// Advances the tutorial after each finished slide: the first completes step 1 and plays step
    /// 2's animation, and the next completes step 2 and hides the popup. IsFirstTime is cleared
    /// only when the popup exists. Once both steps are done, nothing happens here.
    /// </summary>
    void SetTutorialData()
    {
        if (!GameData.Instance.IsDoneTutorial1 && !GameData.Instance.IsDoneTutorial2)
        {
            GameData.Instance.IsDoneTutorial1 = true;
            if (ObjectController.Instance.m_popupTutorial != null)
            {
                ObjectController.Instance.m_popupTutorial.transform.GetChild(0).GetComponent<Animator>().Play("Tutorial - 2");
            }
        }
        else if (GameData.Instance.IsDoneTutorial1 && !GameData.Instance.IsDoneTutorial2)
        {
            GameData.Instance.IsDoneTutorial2 = true;

            if(ObjectController.Instance.m_popupTutorial != null)
            {
                ObjectController.Instance.m_popupTutorial.SetActive(false);
                GameData.Instance.IsFirstTime = false;
            }
        }
    }

    /// <summary>
    /// Plans the whole slide first, then animates it. The planning loop moves m_distTile tile by
    /// tile and collects the visited tiles; the rest turns them into a sequence that rotates the
    /// piece, moves it and grows the trail, and settles the piece on m_distTile when the sequence
    /// completes.
    /// </summary>
    void MoveMouse(SwipeDirection direction)
    {
        // The joypad is hidden while the slide plays and shown again 0.1 s after the sequence
        // ends.
        if(m_joyPad != null)
        {
            m_joyPad.SetActive(false);
        }
        
        m_seq = DOTween.Sequence();
        bool isMove = true;
        bool isGameSuccess = false;
        // Heading for each path point: entry 0 is the chosen direction and each later entry is the
        // heading used to reach that point, so the list stays parallel to path.
        List<SwipeDirection> tempDirection = new List<SwipeDirection>();
        tempDirection.Add(direction);

        List<Tile> tiles = new List<Tile>();
        List<SwipeDirection> directions = new List<SwipeDirection>();
        while (isMove)
        {
            //마지막 집에 도착하면
            if (m_distTile.m_tileType == TileType.End)
            {
                // Reaching End stops the walk at once and marks the level won.
                isGameSuccess = true;
                isMove = false;
                break;
            }

            int tileY = (int)m_distTile.m_pos.y;
            int tileX = (int)m_distTile.m_pos.x;
            // Open sides of the current tile except the one it was entered from. On the first pass
            // the heading is the chosen direction, so its reverse is excluded.
            directions = CheckDirection(m_distTile, direction);

            // With no exit but the way back, the piece is at a dead end and the walk stops.
            if (directions.Count == 0)
            {
                isMove = false;
                break;
            }
            else
            {
                // Two or more exits form a junction, where the walk stops, except on the first
                // pass after a player's choice; that pass leaves in the chosen direction and
                // clears the flag.
                if (!m_selectedDirection)
                {
                    if (directions.Count > 1)
                    {
                        isMove = false;
                        break;
                    }
                }
                else
                {
                    m_selectedDirection = false;
                }

                // A single exit is followed even around a corner: heading Right into a tile whose
                // only other opening is Up turns the walk Up.
                if (directions.Count == 1)
                {
                    direction = directions[0];
                }

                // Steps one tile along the heading. A wall on that side leaves m_distTile as it
                // is, and the next pass then stops at the junction because the first-pass
                // allowance is used up. Leaving the grid also ends the walk.
                for (int i = 0; i < m_dirList.Count; i++)
                {
                    if (direction == m_dirList[i])
                    {
                        if (m_distTile.m_isWall[i])
                        {
                            break;
                        }
                        else
                        {
                            if (tileX + (int)m_dirPos[i].x >= 0 && tileX + (int)m_dirPos[i].x < m_tiles[tileY].Count &&
                            tileY + (int)m_dirPos[i].y < m_tiles.Count && tileY + (int)m_dirPos[i].y >= 0)
                            {
                                m_distTile = m_tiles[tileY + (int)m_dirPos[i].y][tileX + (int)m_dirPos[i].x];
                                tiles.Add(m_distTile);
                            }
                            else
                            {
                                isMove = false;
                                break;
                            }
                        }
                    }
                }

                if (!isMove)
                {
                    break;
                }
            }
        }

        // path[0] is where the piece already stands, and each visited tile adds its world
        // position. Tiles sit 2 units apart, so a difference of (2,0) is a step Right and (0,-2) a
        // step Down.
        List<Vector3> path = new List<Vector3>();
        path.Add(m_mouse.transform.position);
        
        for (int i = 0; i < tiles.Count; i++)
        {

            var difVec = tiles[i].transform.position - path[path.Count - 1];
            if (difVec == new Vector3(2, 0))
            {
                tempDirection.Add(SwipeDirection.Right);
            }
            else if (difVec == new Vector3(-2, 0))
            {
                tempDirection.Add(SwipeDirection.Left);
            }
            else if (difVec == new Vector3(0, 2))
            {
                tempDirection.Add(SwipeDirection.Up);
            }
            else if (difVec == new Vector3(0, -2))
            {
                tempDirection.Add(SwipeDirection.Down);
            }
            path.Add(tiles[i].transform.position);
        }
        

        if (path.Count > 0)
        {
            for (int i = 0; i < path.Count; i++)
            {
                // Angles are Down 0, Right 90, Up 180 and Left 270. linePos is the per-update
                // nudge of the trail's end (0.2 units), linePosBack one full tile step, and
                // nextLinePos half a tile step, all along the heading of this point.
                float angle = 0;
                Vector3 linePos = new Vector3();
                Vector3 linePosBack = new Vector3();
                Vector3 nextLinePos = new Vector3();
                Vector3 pos = path[i];

                if (tempDirection[i] == SwipeDirection.Up)
                {
                    angle = 180;
                    linePos = new Vector3(0, 0.2f);
                    linePosBack = new Vector3(0, 2f);
                    nextLinePos = new Vector3(0, 1);
                }
                else if (tempDirection[i] == SwipeDirection.Down)
                {
                    angle = 0;
                    linePos = new Vector3(0, -0.2f);
                    linePosBack = new Vector3(0, -2f);
                    nextLinePos = new Vector3(0, -1);
                }
                else if (tempDirection[i] == SwipeDirection.Right)
                {
                    angle = 90;
                    linePos = new Vector3(0.2f, 0f);
                    linePosBack = new Vector3(2, 0f);
                    nextLinePos = new Vector3(1, 0);
                }
                else if (tempDirection[i] == SwipeDirection.Left)
                {
                    angle = 270;
                    linePos = new Vector3(-0.2f, 0f);
                    linePosBack = new Vector3(-2, 0f);
                    nextLinePos = new Vector3(-1, 0);
                }

                // index is copied because the lambdas below would otherwise all see the shared
                // loop variable's last value.
                int index = i;

                m_seq.Append(m_mouse.GetComponent<Mouse>().m_rookie.DOLocalRotate(new Vector3(0, 0, angle), 0).SetEase(Ease.Linear));

                if (i > 0)
                {

                    // While the piece moves, the trail's last vertex is pushed 0.2 units along the
                    // heading on every tween update, so the trail grows with frames rather than
                    // with the tween's progress; OnComplete then snaps it to the tile.
                    m_seq.Append(m_mouse.DOMove(pos, m_moveDuration).SetEase(Ease.Linear).OnUpdate(() =>
                    {
                        var oldLinePos = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, oldLinePos + linePos);
                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            var oldLinePos2 = m_lineRenderer2.GetPosition(m_lineRenderer2.positionCount - 1);
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, oldLinePos2 + linePos);
                        }
                    }).OnComplete(() =>
                    {
                        //Sound Move
                        SoundManager.Instance.PlayFx("Step");

                        // The trail keeps a live last vertex that the next step drags. After it is
                        // snapped to pos, if it matches the vertex before it, the piece has walked
                        // back onto its own trail and the duplicate is dropped, which shortens the
                        // line; otherwise a new live vertex is added at pos, fixing this corner.
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);

                        if (m_lineRenderer.positionCount > 2)
                        {
                            var v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                            var v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);
                            if (v1 == v0)
                            {
                                m_lineRenderer.positionCount -= 1;
                            }
                            else
                            {
                                m_lineRenderer.positionCount += 1;
                                m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                            }
                        }
                        else
                        {
                            m_lineRenderer.positionCount += 1;
                            m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        }

                        // The dark-mode trail only ever gains vertices here. At the last point of
                        // a slide that ended at a dead end, its tip is pushed one unit, half a
                        // tile, further along the heading.
                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                            m_lineRenderer2.positionCount += 1;
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                            if (path.Count - 1 == index && directions.Count == 0 && Static.s_gameMode == GameMode.DarkMode)
                            {
                                m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos + nextLinePos);
                            }
                        }
                    }));
                }
                else
                {
                    // The first point only turns the piece in place. A fixed vertex is added at
                    // the start unless the slide retraces the last segment: if the trail ends A
                    // then B and the new heading points from B back to A, v1 + linePosBack equals
                    // v0, so the live end is dragged back over that segment until the equal-vertex
                    // check removes it.
                    m_seq.Append(m_mouse.DOMove(pos, 0f).SetEase(Ease.Linear));

                    if (m_lineRenderer.positionCount > 2)
                    {
                        var v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                        var v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);
                        if (v1 + linePosBack != v0)
                        {
                            m_lineRenderer.positionCount += 1;
                            m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        }
                    }
                    else if(m_lineRenderer.positionCount > 0)
                    {
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                    }
                    else
                    {
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                    }

                    // The dark-mode trail gets two vertices at the starting point on every slide.
                    if (Static.s_gameMode == GameMode.DarkMode)
                    {
                        m_lineRenderer2.positionCount += 1;
                        m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                        m_lineRenderer2.positionCount += 1;
                        m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                    }
                }
            }

            //실행끗
            m_seq.OnComplete(() =>
            {
                // A trailing live vertex that sits on the last fixed vertex is dropped, so a
                // finished slide ends the trail on the piece's tile.
                if (m_lineRenderer.positionCount > 2)
                {
                    var v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                    var v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);
                    if (v1 == v0)
                    {
                        m_lineRenderer.positionCount -= 1;
                    }
                }
                // The tweens moved the piece only in world space, so it is reparented onto the
                // planned end tile and centred there.
                m_mouse.SetParent(m_distTile.transform);
                m_mouse.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                // At a dead end the arrows show only the way back: heading Left into a dead end
                // shows Right. At a junction they show every onward exit plus the way back. When
                // the last check found exactly one exit, no arrows are set and they stay hidden.
                if (directions.Count == 0)
                {
                    for (int i = 0; i < m_dirList.Count; i++)
                    {
                        if (direction == m_dirList[i])
                        {
                            directions.Add(m_dirList[m_reversDirIndex[i]]);
                            break;
                        }
                    }
                    m_mouse.GetComponent<Mouse>().SetArrow(directions);
                }
                else if (directions.Count > 1)
                {
                    for (int i = 0; i < m_dirList.Count; i++)
                    {
                        if (direction == m_dirList[i])
                        {
                            directions.Add(m_dirList[m_reversDirIndex[i]]);
                            break;
                        }
                    }

                    m_mouse.GetComponent<Mouse>().SetArrow(directions);
                }

                // Input reopens 0.1 s after the sequence ends, together with the joypad per
                // setting and the tutorial step; until then m_isMoving keeps blocking moves.
                DOVirtual.DelayedCall(0.1f, () =>
               {
                   if (m_joyPad != null)
                   {
                       if (GameData.Instance.IsJoyPad)
                       {
                           m_joyPad.SetActive(true);
                       }
                       else
                       {
                           m_joyPad.SetActive(false);
                       }
                   }
                   m_isMoving = false;
                   SetTutorialData();
               });

                // Winning clears the arrows, drops touch input, hides the piece and shows the
                // completion image; in Time mode it stops the countdown so that no fail popup
                // follows.
                if (isGameSuccess)
                {
                    m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
                    SetEasyTouch(false);
                    m_mouse.GetComponent<Mouse>().m_rookie.GetComponent<Image>().enabled = false;
                    m_imageComplete.gameObject.SetActive(true);
                    if (ObjectController.Instance)
                    {
                        if (Static.s_gameMode == GameMode.Time)
                        {
                            TileManager.Instance.TimerStop();
                            StopCoroutine("Timer");
                        }
                        ObjectController.Instance.m_popupGameResult.SetActive(true);
                        ObjectController.Instance.m_popupGameResult.transform.GetChild(0).GetComponent<PopupResult>().m_textLevel.text = string.Format("Level {0}", Static.s_selectdLevel);
                        // For each mode and chapter the highest cleared level is kept and then
                        // saved, so clearing level 5 after level 9 leaves 9.
                        if (Static.s_gameMode == GameMode.Normal)
                        {
                            if (Static.s_selectdLevel > Static.s_mode1LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode1LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }
                        else if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            if (Static.s_selectdLevel > Static.s_mode2LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode2LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }
                        else if(Static.s_gameMode == GameMode.Time)
                        {
                            if (Static.s_selectdLevel > Static.s_mode3LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode3LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }

                        Static.SaveUserData();

                    }
                }
            });
        }
        else
        {
            if (m_joyPad != null)
            {
                if (GameData.Instance.IsJoyPad)
                {
                    m_joyPad.SetActive(true);
                }
                else
                {
                    m_joyPad.SetActive(false);
                }
            }
            m_isMoving = false;
        }
    }

    /// <summary>
    /// Blocks input at once, then either places a marker on the last tile of moveTiles and starts
    /// the hint after m_durationOfCan seconds, or starts it at once when no marker prefab is set.
    /// With a prefab set, moveTiles must not be empty.
    /// </summary>
    public void MoveHintWithDelay(List<Tile> moveTiles)
    {
        m_isMoving = true;
        if (m_objCan != null)
        {
            Tile hintTile = moveTiles[moveTiles.Count - 1];

            m_distCan = Instantiate(m_objCan);
            m_distCan.transform.SetParent(hintTile.transform);
            m_distCan.transform.localScale = Vector3.one;
            m_distCan.transform.localPosition = Vector3.zero;

            // The wait runs as m_seq, so time-up or RemoveFootPrint can kill it before the hint
            // starts.
            m_seq = DOTween.Sequence();
            m_seq.AppendInterval(m_durationOfCan);
            m_seq.AppendCallback(() =>
            {
                SoundManager.Instance.PlayFx2("Hint");
                MoveHint(moveTiles);
            });
        }
        else
        {
            MoveHint(moveTiles);
        }
    }

    /// <summary>
    /// Plays a given route instead of planning one. moveTiles[0] is taken as the tile the piece is
    /// on, and moveTiles[1] must exist because the first heading comes from those two tiles. Steps
    /// are 2 units apart, as in MoveMouse.
    /// </summary>
    public void MoveHint(List<Tile> moveTiles)
    {
        if (m_joyPad != null)
        {
            m_joyPad.SetActive(false);
        }

        m_seq = DOTween.Sequence();
        bool isGameSuccess = false;
        m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
        List<SwipeDirection> moveDirections = new List<SwipeDirection>();
        List<SwipeDirection> directions = new List<SwipeDirection>();

        List<Vector3> path = new List<Vector3>();

        //변수 설정
        var difVec = moveTiles[1].transform.position - moveTiles[0].transform.position;
        // moveDirections[0] is the heading of the first step; with the loop below the list stays
        // parallel to path, entry i being the heading used to reach point i, so entries 0 and 1
        // are equal.
        if (difVec == new Vector3(2, 0))
        {
            moveDirections.Add(SwipeDirection.Right);
        }
        else if (difVec == new Vector3(-2, 0))
        {
            moveDirections.Add(SwipeDirection.Left);
        }
        else if (difVec == new Vector3(0, 2))
        {
            moveDirections.Add(SwipeDirection.Up);
        }
        else if (difVec == new Vector3(0, -2))
        {
            moveDirections.Add(SwipeDirection.Down);
        }

        for (int i = 0; i < moveTiles.Count; i++)
        {
            if (i > 0)
            {
                var difVec1 = moveTiles[i].transform.position - path[path.Count - 1];
                if (difVec1 == new Vector3(2, 0))
                {
                    moveDirections.Add(SwipeDirection.Right);
                }
                else if (difVec1 == new Vector3(-2, 0))
                {
                    moveDirections.Add(SwipeDirection.Left);
                }
                else if (difVec1 == new Vector3(0, 2))
                {
                    moveDirections.Add(SwipeDirection.Up);
                }
                else if (difVec1 == new Vector3(0, -2))
                {
                    moveDirections.Add(SwipeDirection.Down);
                }
            }
            path.Add(moveTiles[i].transform.position);
        }

        //변수 설정 끗
        if (path.Count > 0)
        {
            //마지막 타일 체크
            //마지막 타일에서 사용가능한 방향 체크
            //변수 초기화
            //마지막 타일로 이동
            //도착 후 변수 체크
            m_distTile = moveTiles[moveTiles.Count - 1];
            // The end tile's arrows are all of its open sides, the way back included. The outer
            // loop matches the last heading at most once, so the inner loop adds each open side at
            // most once.
            directions.Clear();
            for (int i = 0; i < m_dirList.Count; i++)
            {
                //(100% 방향)
                if (moveDirections[moveDirections.Count - 1] == m_dirList[i])
                {
                    for (int j = 0; j < m_dirList.Count; j++)
                    {
                        if (!m_distTile.m_isWall[j])
                        {
                            directions.Add(m_dirList[j]);
                        }
                    }
                }
            }

            // A route that ends on End wins the level once the sequence completes.
            if (m_distTile.m_tileType == TileType.End)
            {
                isGameSuccess = true;
            }

            //움직임 설정
            for (int i = 0; i < path.Count; i++)
            {
                // 방향 값 정리
                float angle = 0;
                Vector3 linePos = new Vector3();
                Vector3 linePosBack = new Vector3();
                Vector3 pos = path[i];

                // Same angles and offsets as in MoveMouse, without the dead-end tip.
                if (moveDirections[i] == SwipeDirection.Up)
                {
                    angle = 180;
                    linePos = new Vector3(0, 0.2f);
                    linePosBack = new Vector3(0, 2f);
                }
                else if (moveDirections[i] == SwipeDirection.Down)
                {
                    angle = 0;
                    linePos = new Vector3(0, -0.2f);
                    linePosBack = new Vector3(0, -2f);
                }
                else if (moveDirections[i] == SwipeDirection.Right)
                {
                    angle = 90;
                    linePos = new Vector3(0.2f, 0f);
                    linePosBack = new Vector3(2, 0f);
                }
                else if (moveDirections[i] == SwipeDirection.Left)
                {
                    angle = 270;
                    linePos = new Vector3(-0.2f, 0f);
                    linePosBack = new Vector3(-2, 0f);
                }

                // Copied so that each lambda sees this iteration's index.
                int index = i;
                //anim set
                m_seq.Append(m_mouse.GetComponent<Mouse>().m_rookie.DOLocalRotate(new Vector3(0, 0, angle), 0).SetEase(Ease.Linear));

                if (i > 0)
                {
                    // Unlike in MoveMouse, the dark-mode trail's end is set from the first trail's
                    // end plus the nudge, so both tips move together.
                    m_seq.Append(m_mouse.DOMove(pos, m_moveDuration).SetEase(Ease.Linear).OnUpdate(() =>
                    {
                        var oldLinePos = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, oldLinePos + linePos);

                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, oldLinePos + linePos);
                        }
                       
                    }).OnComplete(() =>
                    {
                        SoundManager.Instance.PlayFx("Step");
                        // Both trails are snapped to the tile. Each step then decides whether the
                        // next step retraces: after a duplicate is dropped, a new live vertex is
                        // added only if the previous vertex does not lie one tile along the next
                        // heading. Once the trail has more than two vertices, the last step adds
                        // none, so no trailing duplicate is left.
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                        }
                        if (m_lineRenderer.positionCount > 2)
                        {
                            var v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                            var v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);
                            if (v1 == v0)
                            {
                                //전단계 라인 제거
                                m_lineRenderer.positionCount -= 1;
                                if (Static.s_gameMode == GameMode.DarkMode)
                                {
                                    m_lineRenderer2.positionCount -= 1;
                                }

                                if (m_lineRenderer.positionCount >= 2 && moveDirections.Count > index + 1)
                                {
                                    v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                                    v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);

                                    Vector3 lineNextVec = new Vector3();
                                    // lineNextVec is one full tile step along the next heading; v1
                                    // + lineNextVec equal to v0 means the next step walks back to
                                    // v0.
                                    if (moveDirections[index + 1] == SwipeDirection.Up)
                                    {
                                        lineNextVec = new Vector3(0, 2f);
                                    }
                                    else if (moveDirections[index + 1] == SwipeDirection.Down)
                                    {
                                        lineNextVec = new Vector3(0, -2f);
                                    }
                                    else if (moveDirections[index + 1] == SwipeDirection.Right)
                                    {
                                        lineNextVec = new Vector3(2, 0f);
                                    }
                                    else if (moveDirections[index + 1] == SwipeDirection.Left)
                                    {
                                        lineNextVec = new Vector3(-2, 0f);
                                    }

                                    if (v1 + lineNextVec != v0)
                                    {
                                        m_lineRenderer.positionCount += 1;
                                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);

                                        if (Static.s_gameMode == GameMode.DarkMode)
                                        {
                                            m_lineRenderer2.positionCount += 1;
                                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (moveDirections.Count > index + 1)
                                {
                                    m_lineRenderer.positionCount += 1;
                                    m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                                    if (Static.s_gameMode == GameMode.DarkMode)
                                    {
                                        m_lineRenderer2.positionCount += 1;
                                        m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                                    }
                                }
                            }
                        }
                        else
                        {
                            m_lineRenderer.positionCount += 1;
                            m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                            if (Static.s_gameMode == GameMode.DarkMode)
                            {
                                m_lineRenderer2.positionCount += 1;
                                m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                            }
                        }
                    }));
                }
                else
                {
                    // The first point is handled as in MoveMouse, except that the dark-mode trail
                    // mirrors each vertex added to the first trail.
                    m_seq.Append(m_mouse.DOMove(pos, 0f).SetEase(Ease.Linear));

                    if (m_lineRenderer.positionCount > 2)
                    {
                        var v1 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 1);
                        var v0 = m_lineRenderer.GetPosition(m_lineRenderer.positionCount - 2);
                        if (v1 + linePosBack != v0)
                        {
                            m_lineRenderer.positionCount += 1;
                            m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                            if (Static.s_gameMode == GameMode.DarkMode)
                            {
                                m_lineRenderer2.positionCount += 1;
                                m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                            }
                        }
                    }
                    else if(m_lineRenderer.positionCount > 0)
                    {
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            m_lineRenderer2.positionCount += 1;
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                        }
                    }
                    else
                    {
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        m_lineRenderer.positionCount += 1;
                        m_lineRenderer.SetPosition(m_lineRenderer.positionCount - 1, pos);
                        if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            m_lineRenderer2.positionCount += 1;
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                            m_lineRenderer2.positionCount += 1;
                            m_lineRenderer2.SetPosition(m_lineRenderer2.positionCount - 1, pos);
                        }
                    }
                }
            }

            //실행끗
            m_seq.OnComplete(() =>
            {
                // The marker is destroyed, the piece is settled on the last tile of the route with
                // arrows for all its open sides, and input reopens 0.1 s later; a hint does not
                // advance the tutorial.
                if (m_distCan != null)
                {
                    Destroy(m_distCan);
                }

                m_mouse.SetParent(m_distTile.transform);
                m_mouse.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                m_mouse.GetComponent<Mouse>().SetArrow(directions);

                DOVirtual.DelayedCall(0.1f, () =>
                {
                    if (m_joyPad != null)
                    {
                        if (GameData.Instance.IsJoyPad)
                        {
                            m_joyPad.SetActive(true);
                        }
                        else
                        {
                            m_joyPad.SetActive(false);
                        }
                    }
                    m_isMoving = false;
                });

                // Winning is handled as in MoveMouse: the countdown stops, the result popup shows,
                // and progress is recorded and saved.
                if (isGameSuccess)
                {
                    m_mouse.GetComponent<Mouse>().SetArrow(new List<SwipeDirection>());
                    SetEasyTouch(false);
                    m_mouse.GetComponent<Mouse>().m_rookie.GetComponent<Image>().enabled = false;
                    m_imageComplete.gameObject.SetActive(true);

                    if (ObjectController.Instance)
                    {
                        if (Static.s_gameMode == GameMode.Time)
                        {
                            TileManager.Instance.TimerStop();
                            StopCoroutine("Timer");
                        }

                        ObjectController.Instance.m_popupGameResult.SetActive(true);
                        ObjectController.Instance.m_popupGameResult.transform.GetChild(0).GetComponent<PopupResult>().m_textLevel.text = string.Format("Level {0}", Static.s_selectdLevel);
                        if (Static.s_gameMode == GameMode.Normal)
                        {
                            if (Static.s_selectdLevel > Static.s_mode1LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode1LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }
                        else if (Static.s_gameMode == GameMode.DarkMode)
                        {
                            if (Static.s_selectdLevel > Static.s_mode2LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode2LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }
                        else if(Static.s_gameMode == GameMode.Time)
                        {
                            if (Static.s_selectdLevel > Static.s_mode3LastLevel[Static.s_selectedChapter])
                            {
                                Static.s_mode3LastLevel[Static.s_selectedChapter] = Static.s_selectdLevel;
                            }
                        }

                        Static.SaveUserData();
                    }
                }
            });
        }
        else
        {
            if (m_joyPad != null)
            {
                if (GameData.Instance.IsJoyPad)
                {
                    m_joyPad.SetActive(true);
                }
                else
                {
                    m_joyPad.SetActive(false);
                }
            }
            m_isMoving = false;
        }
    }

    /// <summary>
    /// Returns the open sides of tile other than the one opposite passDirection, in the order Left,
    /// Right, Up, Down. Entering heading Right excludes Left; with walls on Right and Down the
    /// result is only Up.
    /// </summary>
    List<SwipeDirection> CheckDirection(Tile tile, SwipeDirection passDirection)
    {
        var directions = new List<SwipeDirection>();

        for (int i = 0; i < m_dirList.Count; i++)
        {
            if (passDirection == m_dirList[i])
            {
                for (int j = 0; j < m_dirList.Count; j++)
                {
                    if (!tile.m_isWall[j] && j != m_reversDirIndex[i])
                    {
                        directions.Add(m_dirList[j]);
                    }
                }
            }
        }

        return directions;
    }

    /// <summary>
    /// Resets TileManager's tiles and stops this class handling touches until GameStart subscribes
    /// again.
    /// </summary>
    public void Reset()
    {
        TileManager.Instance.ResetTiles();
        SetEasyTouch(false);
    }

    /// <summary>
    /// Stops any running slide, including every tween on the piece, and empties the trails. The
    /// second trail is cleared only in Dark mode, the one mode that shows it.
    /// </summary>
    public void RemoveFootPrint()
    {
        if (m_seq != null)
        {
            m_seq.Kill();
            m_mouse.DOKill();
        }

        if(m_lineRenderer != null)
        {
            m_lineRenderer.positionCount = 0;
        }

        if (m_lineRenderer2 != null)
        {
            if(Static.s_gameMode == GameMode.DarkMode)
            {
                m_lineRenderer2.positionCount = 0;
            }
        }

        m_linePosHist.Clear();
    }

    /// <summary>
    /// Replay runs the full GameStart, including the checks and analytics event.
    /// </summary>
    public void Replay()
    {
        GameStart();
    }

    public void SetDisableTouch()
    {
        SetEasyTouch(false);
    }

    /// <summary>
    /// Arrow keys and WASD act like the joypad buttons, without the tutorial limits. The else-if
    /// chain handles at most one direction per frame, checking Up, Down, Left and Right in that
    /// order.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            OnJoyPadUp();
        }
        else if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            OnJoyPadDown();
        }
        else if(Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            OnJoyPadLeft();
        }
        else if(Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            OnJoyPadRight();
        }
    }

}
