/*
 * Builds and edits a maze board of pooled Tile objects on a UI grid, lets touches change walls and
 * place Start and End markers, saves and loads boards as JSON, and finds a random route from the
 * Start marker to an End tile for hints. Start creates the VectorLine layers and the whole tile
 * pool once; SetTiles, LoadMap and LoadGameMap then hand out pool objects in order and fill
 * m_tiles, which the touch handlers, the save code and the path search all read. A tile's walls
 * are indexed Left, Right, Up, Down, matching m_dirList and m_dirPos, and a wall edit by touch
 * also sets the matching wall of the neighbouring tile so both sides agree. FindPath runs a
 * randomised depth-first walk using m_isPathChecked flags and a shared stack, then clears the
 * flags. Board size changes recompute the camera's orthographic size and a GameManager collider
 * from the screen aspect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using Vectrosity;
using DG.Tweening;

/// <summary>
/// Its own GameObject is the canvas target for every line layer, and its transform is where the
/// Start and End markers are parked while no tile holds them.
/// </summary>
public class TileManager : MonoBehaviour
{
    // The starting tile.
    public Transform m_start;

    // The ending tile.
    public Transform m_end;

    // The parent object of each Tile.
    public Transform m_tileParent;

    //main camera.
    public Camera m_camera;

    // 2D array of tiles for maze generation.
    [HideInInspector]
    public List<List<Tile>> m_tiles = new List<List<Tile>>();

    // The Tile object which will be instantiated.
    public GameObject m_tileObject;

    // Dark mode bg.
    public GameObject m_shadowBg;

    // Time mode timer.
    public GameObject m_timer;

    /// <summary>
    /// Enabled by TimerStart and disabled by TimerStop, which ResetTiles calls; it may be left
    /// null, and both methods check for that.
    /// </summary>
    public Animator m_timeAnimator;

    /// <summary>
    /// Tracks whether the five EasyTouch handlers are currently subscribed, so SetEasyTouch never
    /// adds or removes them twice.
    /// </summary>
    private bool m_touchEnable = false;
    /// <summary>
    /// Tile objects created once in Start: m_maxBoardSize × round(m_maxBoardSize × 1.2) of them,
    /// which is 50 × 60 = 3000 with the default values. Boards take them from index 0 upward, so a
    /// board can have no more cells than this list holds.
    /// </summary>
    List<GameObject> m_objectPool = new List<GameObject>();

    // Dimension of board.
    public int m_boardSize = 5;

    /// <summary>
    /// Upper bound for m_boardSize: NextBoardSize wraps past it back to 5, and PrevBoardSize wraps
    /// below 5 up to it. It also sets the pool size in Start.
    /// </summary>
    public int m_maxBoardSize = 50;

    public bool m_isEditor = true;

    /// <summary>
    /// Backing field for Instance, set by the first TileManager that runs Awake.
    /// </summary>
    private static TileManager m_instance;
    public static TileManager Instance {
        get { 
            return m_instance;
        }
    }


    /// <summary>
    /// Unity's Awake callback. Used to set game instance to this object.
    /// </summary>
    public virtual void Awake()
    {
        // Later instances leave the field unchanged, and Instance stays null until some
        // TileManager has run Awake.
        if (m_instance == null)
            m_instance = this;
    }
    #region Line Drawer

    /// <summary>
    /// Number of line layers. Start creates this many VectorLines, segment lists and colour lists,
    /// and ClearLineData and DrawLines index all three up to this value, so it must not grow after
    /// Start.
    /// </summary>
    public int m_maxLines = 3;

    /// <summary>
    /// A separate line layer used only by DrawHint and EraseHint.
    /// </summary>
    private Vectrosity.VectorLine m_drawHint;

    private List<VectorLine> m_drawLine = new List<VectorLine>();

    /// <summary>
    /// Holds one list of segments per layer; DrawLines reads elements [0] and [1] of each segment
    /// as its two endpoints.
    /// </summary>
    [HideInInspector]
    public List<List<List<Vector2>>> m_drawLines = new List<List<List<Vector2>>>();

    /// <summary>
    /// Emptied together with the line data by ClearLineData.
    /// </summary>
    [HideInInspector]
    public List<List<Vector2>> m_posChecker = new List<List<Vector2>>();

    /// <summary>
    /// Holds one colour list per layer, which DrawLines hands to VectorLine.SetColors.
    /// </summary>
    [HideInInspector]
    public List<List<Color32>> m_drawLineColors = new List<List<Color32>>();

    public Color m_lineColor;
    public Texture m_lineTexture;

    #endregion
    #region Path Validation Members
    // The list of swipe direction.
    List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection> m_dirList = new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>
    {
        HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Left,
        HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Right,
        HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Up,
        HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Down
    };

    // The list of direction position.
    List<Vector2> m_dirPos = new List<Vector2>
    {
        new Vector2(-1, 0),
        new Vector2(1, 0),
        new Vector2(0, 1),
        new Vector2(0, -1)
    };

    // The stack of checked path.
    Stack<Tile> m_findPath = new Stack<Tile>();
    #endregion

    /// <summary>
    /// Sets rows per column: a board of n columns has round(n × 1.2) rows, so 5 columns give 6 rows
    /// and 10 columns give 12.
    /// </summary>
    float m_sizeRate = 1.2f;

    /// <summary>
    /// The screen transition component that OnSwitch and OnReSwitch forward to.
    /// </summary>
    public Switch m_switcher;

    private Tile m_prevTile;

    void Start()
    {
        // Logs the screen only when the analytics singleton exists.
        if(GoogleAnalyticsV4.getInstance() != null)
            GoogleAnalyticsV4.getInstance().LogScreen("Game");

        #region Line Drawer

        // The aspect factor is screen height divided by width, divided by 1.775, and never falls
        // below 1. On a 1080 × 2340 portrait screen it is about 1.22, so taller screens get a
        // larger view; on less tall screens it stays 1.
        float multi = 1;  
        multi = ((float)Screen.height / (float)Screen.width)/1.775f;
        if (multi < 1) {
            multi = 1;
        }

        // Orthographic size grows by 1.8 for each column beyond 5: a 5-column board gets 10 ×
        // multi and a 10-column board gets 19 × multi.
        m_camera.orthographicSize = (10 + (m_boardSize - 5) * 1.8f) * multi;

        // All three line structures are created in the same loop, so index i names the same layer
        // in each of them.
        for (int i=0; i<m_maxLines; i++) {
            // Starts with an empty point list and a width of 0.4; DrawLines resizes it to the
            // segment count each time it runs.
            m_drawLine.Add(new Vectrosity.VectorLine("Lines", new List<Vector2>(), 0.4f));
            m_drawLines.Add(new List<List<Vector2>>());
            m_drawLineColors.Add(new List<Color32>());
        }
        for (int i=0; i<m_maxLines; i++) {
            m_drawLine[i].SetCanvas (this.gameObject, true);
        }

        m_drawHint = new Vectrosity.VectorLine("Hint", new List<Vector2>(), 0.3f);
        m_drawHint.SetCanvas(this.gameObject, true);

        m_posChecker = new List<List<Vector2>>();

        #endregion

        #region Objectpool Setting
        m_tileParent.GetComponent<GridLayoutGroup>().constraintCount = m_boardSize;

        // The pool is sized for the largest board, and every object starts inactive under
        // m_tileParent, so SetTiles only activates the objects it uses.
        for (int i=0; i<m_maxBoardSize; i++) {
            for (int j=0; j<Mathf.RoundToInt(m_maxBoardSize*m_sizeRate); j++) {
                GameObject temp = Instantiate (m_tileObject);
                temp.transform.SetParent (m_tileParent);
                temp.transform.localScale = Vector3.one;
                m_objectPool.Add (temp);
                temp.SetActive (false);
            }
        }
        #endregion

        // The first board is built only after the pool and the line objects exist, because
        // SetTiles clears line data and draws the lines.
        SetTiles (m_boardSize);
    }

    public void TimerStart()
    {
        if(m_timeAnimator != null)        
            m_timeAnimator.enabled = true;
    }

    public void TimerStop()
    {
        if(m_timeAnimator != null)        
            m_timeAnimator.enabled = false;
    }

    /// <summary>
    /// Pairs with OnDisable, so the static EasyTouch events lose these handlers when the component
    /// is disabled.
    /// </summary>
    void OnEnable()
    {
        SetEasyTouch(true);
    }

    void OnDisable()
    {
        SetEasyTouch(false);
    }

    public void SetEasyTouch(bool isEnable)
    {
        // A repeated call with the current value returns here, so a handler is never added twice
        // to a static EasyTouch event; ResetTiles and the loaders can therefore call
        // SetEasyTouch(true) whether touch is on or off.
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

    /// <summary>
    /// Holds the wall image most recently toggled by OnTouchStart or OnDrag; OnDrag skips it.
    /// </summary>
    GameObject prevPickedObj;

    /// <summary>
    /// Toggles the wall edge under a new touch. Only objects carrying one of the four edge tags
    /// count, and the Tile must be their parent.
    /// </summary>
    public void OnTouchStart(Gesture g)
    {
        if (g == null)
            return;
        if(g.GetCurrentPickedObject() == null)
            return;
        if(!g.GetCurrentPickedObject().CompareTag("LeftB") && !g.GetCurrentPickedObject().CompareTag("RightB") &&
           !g.GetCurrentPickedObject().CompareTag("TopB") && !g.GetCurrentPickedObject().CompareTag("BottomB"))
            return;

        // Edge images are direct children of their Tile. m_pos.x is the column and m_pos.y is the
        // row, matching m_tiles[row][column].
        Tile tempTile = g.GetCurrentPickedObject().transform.parent.GetComponent<Tile>();
        int posX = (int)tempTile.m_pos.x;
        int posY = (int)tempTile.m_pos.y;

        // The touched Image's position in m_imageWall is the wall index, in the Left, Right, Up,
        // Down order of m_dirList. An image that is not in the list gives -1 and ends the handler.
        int posIndex = tempTile.m_imageWall.FindIndex(x => object.ReferenceEquals(x, g.GetCurrentPickedObject().GetComponent<Image>()));

        if(posIndex < 0)
            return;
        // The new state is the inverse of this tile's current wall, and the neighbour gets that
        // same value rather than the inverse of its own wall, so the two sides end up matching.
        var isWall = tempTile.m_isWall[posIndex];
        
        // Each edge maps to the opposite wall of its neighbour: Left pairs with the left
        // neighbour's Right (1), Right with the right neighbour's Left (0), Top with the next
        // row's Down (3), and Bottom with the previous row's Up (2). Edges on the outer border
        // have no neighbour and return without toggling, so touch cannot change the board's outer
        // walls.
        if (g.GetCurrentPickedObject().CompareTag("LeftB"))
        {
            if (posX > 0)
                m_tiles[posY][posX - 1].SetWall(1, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("RightB"))
        {
            if (posX < m_tiles[posY].Count-1)
                m_tiles[posY][posX + 1].SetWall(0, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("TopB"))
        {
            // Row numbers grow upward: TopB looks at posY + 1, which is also the Up step (0, 1) in
            // m_dirPos.
            if (posY < m_tiles.Count - 1)
                m_tiles[posY + 1][posX].SetWall(3, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("BottomB"))
        {
            if (posY > 0)
                m_tiles[posY - 1][posX].SetWall(2, !isWall, false);
            else
                return;
        }
        // This tile's own wall changes only after the neighbour's wall, and only when a neighbour
        // exists.
        tempTile.SetWall(posIndex, !isWall, false);
        prevPickedObj = g.GetCurrentPickedObject();
    }

    public void OnDragStart(Gesture g)
    {
        
    }

    /// <summary>
    /// Uses the same edge lookup as OnTouchStart, but a drag can only open walls: an edge that is
    /// already open returns early, so sweeping a finger across edges clears them and never closes
    /// one.
    /// </summary>
    public void OnDrag(Gesture g)
    {
        if (g == null)
            return;
        if(g.GetCurrentPickedObject() == null)
            return;
        if(!g.GetCurrentPickedObject().CompareTag("LeftB") && !g.GetCurrentPickedObject().CompareTag("RightB") &&
           !g.GetCurrentPickedObject().CompareTag("TopB") && !g.GetCurrentPickedObject().CompareTag("BottomB"))
            return;

        // Without this check, a touch that had just closed an edge in OnTouchStart would have that
        // edge opened again by the first Drag event over it.
        if(object.ReferenceEquals(g.GetCurrentPickedObject(), prevPickedObj))
            return;
        
        Tile tempTile = g.GetCurrentPickedObject().transform.parent.GetComponent<Tile>();

        int posX = (int)tempTile.m_pos.x;
        int posY = (int)tempTile.m_pos.y;

        int posIndex = tempTile.m_imageWall.FindIndex(x => object.ReferenceEquals(x, g.GetCurrentPickedObject().GetComponent<Image>()));
        if(posIndex < 0)
            return;
        var isWall = tempTile.m_isWall[posIndex];
        if(!isWall)
            return;
        
        if (g.GetCurrentPickedObject().CompareTag("LeftB"))
        {
            if (posX > 0)
                m_tiles[posY][posX - 1].SetWall(1, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("RightB"))
        {
            if (posX < m_tiles[posY].Count - 1)
                m_tiles[posY][posX + 1].SetWall(0, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("TopB"))
        {
            if (posY < m_tiles.Count - 1)
                m_tiles[posY + 1][posX].SetWall(3, !isWall, false);
            else
                return;
        }
        else if (g.GetCurrentPickedObject().CompareTag("BottomB"))
        {
            if (posY > 0)
                m_tiles[posY - 1][posX].SetWall(2, !isWall, false);
            else
                return;
        }

        tempTile.SetWall(posIndex, !isWall, false);
        prevPickedObj = g.GetCurrentPickedObject();
    }
    
    public void OnDragEnd(Gesture g)
    {
        
    }

    /// <summary>
    /// Places the Start or End marker on the tile under a released touch when Static.s_selectedTile
    /// holds a placement mode. The picked object itself must have a Tile, so releasing over an edge
    /// image does nothing.
    /// </summary>
    public void OnTouchUp(Gesture g)
    {
        if (g == null)
            return;
        if(g.GetCurrentPickedObject() == null)
            return;
        if(Static.s_selectedTile == TileType.None)
            return;

        Tile tempTile = g.GetCurrentPickedObject().GetComponent<Tile>();
        if(tempTile == null)
            return;
            
        // Every tile already typed Start is reset to None first, so afterwards only the chosen
        // tile holds Start. The marker then becomes a child of that tile, centred by a zero
        // anchored position.
        if (Static.s_selectedTile == TileType.Start)
        {
            m_start.gameObject.SetActive(true);
            for (int i=0; i<m_tiles.Count; i++) {
                for (int j=0; j<m_tiles[i].Count; j++) {
                    if (m_tiles[i][j].m_tileType == TileType.Start) {
                        m_tiles[i][j].m_tileType = TileType.None;
                    }
                }
            }
            tempTile.m_tileType = TileType.Start;
            m_start.SetParent(tempTile.transform);
            m_start.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }

        // The End branch repeats the same steps with m_end.
        if (Static.s_selectedTile == TileType.End)
        {
            m_end.gameObject.SetActive(true);
            for (int i=0; i<m_tiles.Count; i++) {
                for (int j=0; j<m_tiles[i].Count; j++) {
                    if (m_tiles[i][j].m_tileType == TileType.End) {
                        m_tiles[i][j].m_tileType = TileType.None;
                    }
                }
            }
            tempTile.m_tileType = TileType.End;
            m_end.SetParent(tempTile.transform);
            m_end.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Runs the Switch transition back to the Ready state index and passes a callback that hides
    /// the level background and rebuilds the board through the singleton.
    /// </summary>
    public void BackToLevel()
    {
        OnReSwitch((int)GameState.Ready, () => { if(ObjectController.Instance != null)ObjectController.Instance.m_mainTextLevelBg.SetActive(false); Instance.ResetTiles(); });
    }

    /// <summary>
    /// Reset every component of Board.
    /// </summary>
    public void ResetTiles()
    {
        EraseHint();
        if(GameManager.Instance != null)
            GameManager.Instance.RemoveFootPrint();
        if(m_shadowBg != null)
            m_shadowBg.SetActive(false);
        Instance.TimerStop();
        if(m_timer != null)
            m_timer.SetActive(false);
        m_start.gameObject.SetActive(false);
        if(m_start.GetComponent<Mouse>().m_reverseMask != null) 
            m_start.GetComponent<Mouse>().m_reverseMask.SetActive(false);
        if(m_start.GetComponent<Mouse>().m_endReverseMask != null) 
            m_start.GetComponent<Mouse>().m_endReverseMask.SetActive(false);
        m_start.GetComponent<Mouse>().SetArrow(new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>());
        // Both markers move back under this object before SetTiles deactivates the pooled tiles.
        // If they stayed under a tile, they would be hidden along with it, and FindPath would
        // still see their old parent.
        m_start.SetParent(this.transform);
        m_end.gameObject.SetActive(false);
        m_end.SetParent(this.transform);
        // Rebuilds the board at the current m_boardSize, which also empties and redraws every line
        // layer.
        SetTiles(m_boardSize);
        Static.s_selectedTile = TileType.None;
        // Re-subscribes the touch handlers if they were off; the call does nothing if they are
        // already on.
        SetEasyTouch(true);
    }

    /// <summary>
    /// Replay the current level.
    /// </summary>
    public void Replay()
    {
        // m_pathCount is zeroed so the FindPath below always sets it to the length of a freshly
        // found route; ShowHint later sizes hints from this value.
        m_pathCount = 0;
        m_start.GetComponent<Mouse>().SetArrow(new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>());
        // Moves the Start marker back onto the tile typed Start. The break leaves only the inner
        // loop, so the outer loop still scans the remaining rows.
        for (int i=0; i<m_tiles.Count; i++) {
            for (int j=0; j<m_tiles[i].Count; j++) {
                if (m_tiles[i][j].m_tileType == TileType.Start) {
                    m_start.SetParent(m_tiles[i][j].transform);
                    m_start.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    break;
                }
            }
        }

        // The returned length counts the start tile twice, because both FindPath and PathChecker
        // push it. For a route S, a, End the array is End, a, S, S and m_pathCount becomes 4; an
        // unreachable End gives 0.
        Tile[] path = FindPath();
        if(m_pathCount < path.Length)
            m_pathCount = path.Length;
    }

    /// <summary>
    /// Steps the board one column larger, wrapping past m_maxBoardSize to 5, refits the camera and
    /// the GameManager collider, rebuilds through ResetTiles, and returns the new size.
    /// </summary>
    public int NextBoardSize()
    {
        m_boardSize++;
        if (m_boardSize > m_maxBoardSize) {
            m_boardSize = 5;
        }
        // GameManager.Instance must exist here; unlike ResetTiles, this method does not check it.
        GameManager.Instance.SetDisableTouch();

        float multi = 1;  
        multi = ((float)Screen.height / (float)Screen.width)/1.775f;
        if (multi < 1) {
            multi = 1;
        }

        m_camera.orthographicSize = (10 + (m_boardSize - 5) * 1.8f) * multi;

        // The collider uses a base of 11 instead of 10 and is then scaled by 1.5 in width and 2 in
        // height: a 5-column board with multi 1 gets a 16.5 × 22 box.
        float checkSize = (11 + (m_boardSize - 5) * 1.8f) * multi;
        GameManager.Instance.GetComponent<BoxCollider2D>().size = new Vector2(checkSize*1.5f, checkSize*2);

        ResetTiles();
        return m_boardSize;
    }

    /// <summary>
    /// Mirrors NextBoardSize going down, with 4 wrapping up to m_maxBoardSize. Here ResetTiles runs
    /// before the camera and the collider are refitted.
    /// </summary>
    public int PrevBoardSize()
    {
        
        m_boardSize--;

        if (m_boardSize < 5) {
            m_boardSize = m_maxBoardSize;
        }
        GameManager.Instance.SetDisableTouch();

        ResetTiles();

        float multi = 1;  
        multi = ((float)Screen.height / (float)Screen.width)/1.775f;
        if (multi < 1) {
            multi = 1;
        }

        m_camera.orthographicSize = (10 + (m_boardSize - 5) * 1.8f) * multi;

        float checkSize = (11 + (m_boardSize - 5) * 1.8f) * multi;
        GameManager.Instance.GetComponent<BoxCollider2D>().size = new Vector2(checkSize*1.5f, checkSize*2);

        return m_boardSize;
    }

    /// <summary>
    /// Refits only the camera and builds a board of count columns. m_boardSize keeps its value, so
    /// later ResetTiles calls, SaveMap's bSize and the size steppers still use the earlier size.
    /// </summary>
    public void SetBoardSize(int count)
    {
        float multi = 1;  
        multi = ((float)Screen.height / (float)Screen.width)/1.775f;
        if (multi < 1) {
            multi = 1;
        }
        m_camera.orthographicSize = (10 + (count - 5) * 1.8f) * multi;
        SetTiles (count);
    }

    #region Set Maze & Tiles
    /// <summary>
    /// Set the dimensions of the maze.
    /// </summary>
    public void SetTiles(int count)
    {
        // Line data is cleared before the tiles, and DrawLines at the end redraws the now empty
        // layers, which removes the previous board's lines from the screen.
        ClearLineData();
        m_tiles.Clear();

        m_tileParent.GetComponent<GridLayoutGroup>().constraintCount = count;

        // Deactivates every active child of m_tileParent, walking from the last index down; the
        // board then reactivates only the pool objects it uses.
        if(m_tileParent.childCount > 0)
        {
            for (int i = m_tileParent.childCount-1; i >= 0 ; i--) 
            {
                if (m_tileParent.GetChild (i).gameObject.activeSelf) {
                    m_tileParent.GetChild (i).gameObject.SetActive(false);
                }
            }
        }

        // Gives the row count for count columns: 5 columns give 6 rows, and 6 columns give 7 rows
        // (7.2 rounded).
        int count_y = Mathf.RoundToInt (count * m_sizeRate);

        // Half counts centre the grid on the origin. Positions step by 2, and an even dimension
        // adds an offset of 1 so the centre falls between two tiles. For 5 columns x is -4, -2, 0,
        // 2, 4; for 6 columns x_half is 3 and x is -5 to 5 in steps of 2. Six rows likewise give y
        // from -5 to 5.
        int y_half = count_y / 2;
        int x_half = count / 2;

        int count_object = 0;

        for (int i = 0; i < count_y; i++)
        {
            List<Tile> panelList = new List<Tile>();

            for (int j = 0; j < count; j++)
            {
                // Pool objects are taken in order from index 0, so count × round(count × 1.2) must
                // not exceed the pool size; a larger count runs past the end of m_objectPool and
                // throws.
                m_objectPool [count_object].SetActive (true);
                Tile temp = m_objectPool [count_object].GetComponent<Tile> ();

                int offset_x = 0;
                int offset_y = 0;
                if (count %2==0) {
                    offset_x = 1;
                }
                if (count_y %2==0) {
                    offset_y = 1;
                }
                // The cached m_rectTransform is used when set; the GetComponent branch places
                // tiles 2 units lower in y.
                if (temp.m_rectTransform != null)
                    temp.m_rectTransform.anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y);
                else
                    temp.GetComponent<RectTransform>().anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y - 2);
                temp.ResetTile ();
                // m_tileNum is the row-major index, row × columns + column: with 5 columns, the
                // tile in row 2, column 3 is number 13.
                temp.m_tileNum = i * count + j;
                // m_pos stores (column, row), the order that m_dirPos, IsInside and every
                // m_tiles[y][x] lookup use.
                temp.m_pos = new Vector2 (j, i);
                temp.name = "Tile " + (i * count + j);
                panelList.Add (temp);
                count_object++;
            }
            m_tiles.Add(panelList);
        }
        DrawLines ();
    }
    #endregion Set Maze & Tiles

    #region Start & End Point Functions
    /// <summary>
    /// Sets the start and end points.
    /// </summary>
    public void SetStartEndPoint()
    {
        // The Start column depends on board width: 6 or fewer columns fix it at 0, 7 to 10 columns
        // pick from 0 to 2 (Random.Range's int maximum is exclusive), and wider boards pick any
        // column. The Start row is always random.
        int start_x = Random.Range (0, m_tiles [0].Count);
        if (m_tiles [0].Count <= 6) {
            start_x = 0;
        } else if (m_tiles [0].Count <= 10) {
            start_x = Random.Range (0, 3);
        }
        int start_y = Random.Range (0, m_tiles.Count);
        // The End column mirrors this from the right: the last column for widths up to 6, one of
        // the last three for 7 to 10, and any column otherwise. At width 7, Start uses columns 0
        // to 2 and End uses 4 to 6.
        int end_x = Random.Range (0, m_tiles [0].Count);
        if (m_tiles [0].Count <= 6) {
            end_x = m_tiles [0].Count - 1;
        } else if (m_tiles [0].Count <= 10) {
            end_x = Random.Range(m_tiles [0].Count - 3, m_tiles [0].Count);
        }
        int end_y = Random.Range (0, m_tiles.Count);
        // Only wider boards can pick the start tile for End as well; End then takes another column.
        while (end_x == start_x && end_y == start_y)
            end_x = Random.Range (0, m_tiles [0].Count);

        // Old Start and End types are cleared before the new ones are set, so the board keeps one
        // of each; both markers are then moved under their tiles and centred.
        for (int i = 0; i < m_tiles.Count; i++) {
            for (int j = 0; j < m_tiles [i].Count; j++) {
                if (m_tiles [i] [j].m_tileType == TileType.Start) {
                    m_tiles [i] [j].m_tileType = TileType.None;
                }

                if (m_tiles [i] [j].m_tileType == TileType.End) {
                    m_tiles [i] [j].m_tileType = TileType.None;
                }
            }
        }

        m_tiles [start_y] [start_x].m_tileType = TileType.Start;
        m_start.GetComponent<Mouse>().SetArrow(new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>());
        m_start.gameObject.SetActive(true);
        m_start.SetParent (m_tiles [start_y] [start_x].transform);
        m_start.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);

        m_tiles [end_y] [end_x].m_tileType = TileType.End;
        m_end.gameObject.SetActive (true);
        m_end.SetParent (m_tiles [end_y] [end_x].transform);
        m_end.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 0);
    }
    #endregion Start & End Point Functions

    #region Save Maze & Tiles
    /// <summary>
    /// Save the generated maze.
    /// </summary>
    public JSONObject SaveMap()
    {
        // Produces the shape bSize: columns, mapData: an array of rows in m_tiles order, row 0
        // first, each row an array of per-tile arrays. LoadMap and LoadGameMap read this shape
        // back.
        JSONObject map = new JSONObject(JSONObject.Type.OBJECT);
        map.AddField("bSize", m_boardSize);

        JSONObject mapList = new JSONObject(JSONObject.Type.ARRAY);
        for(int i=0; i<m_tiles.Count; i++)
        {
            JSONObject tileRow = new JSONObject(JSONObject.Type.ARRAY);
            for(int j=0; j<m_tiles[i].Count; j++)
            {
                tileRow.Add(SaveTileData(m_tiles[i][j]));
            }
            mapList.Add(tileRow);
        }
        map.AddField("mapData", mapList);

        return map;
    }

    /// <summary>
    /// Each tile becomes [type, wall0, wall1, ...]. The type is the int of Start, End or None, with
    /// any other TileType written as None, followed by 1 for a wall and 0 for an opening in
    /// m_isWall order. A None tile with walls on the left and top saves as None's int followed by
    /// 1, 0, 1, 0.
    /// </summary>
    private JSONObject SaveTileData(Tile tile)
    {
        JSONObject tileData = new JSONObject(JSONObject.Type.ARRAY);
        if(tile.m_tileType == TileType.Start)
            tileData.Add((int)TileType.Start);
        else if(tile.m_tileType == TileType.End)
            tileData.Add((int)TileType.End);
        else
            tileData.Add((int)TileType.None);

        for (int i = 0; i < tile.m_isWall.Count; i++)
        {
            if(tile.m_isWall[i] == true)
                tileData.Add(1);
            else
                tileData.Add(0);
        }

        return tileData;
    }
    #endregion Save Maze & Tiles

    #region Load Maze & Tiles
    /// <summary>
    /// Loads the map from the json data.
    /// </summary>
    public void LoadMap (JSONObject json)
    {
        // Rebuilds the board from JSON in SaveMap's shape and leaves the camera alone. When bSize
        // is present it replaces m_boardSize and the grid's column count; otherwise the previous
        // size is kept.
        ClearLineData();
        if(json["bSize"] != null && !json["bSize"].IsNull)
            m_boardSize = (int)json["bSize"].n;

        // The markers go back under this object and are hidden; LoadTileData shows them again only
        // on tiles whose saved type is Start or End.
        m_start.gameObject.SetActive(false);
        m_start.GetComponent<Mouse>().SetArrow(new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>());
        m_start.SetParent(this.transform);
        m_end.gameObject.SetActive(false);
        m_end.SetParent(this.transform);
        Static.s_selectedTile = TileType.None;
        SetEasyTouch(true);

        m_tiles.Clear();

        m_tileParent.GetComponent<GridLayoutGroup>().constraintCount = m_boardSize;

        if(m_tileParent.childCount > 0)
        {
            for (int i = m_tileParent.childCount-1; i >= 0 ; i--) 
            {
                if (m_tileParent.GetChild (i).gameObject.activeSelf) {
                    m_tileParent.GetChild (i).gameObject.SetActive(false);
                }
            }
        }

        int count_object = 0;
        if(json["mapData"] != null && !json["mapData"].IsNull)
        {
            if(json["mapData"].IsArray)
            {
                // Tile layout follows the saved data rather than m_boardSize: the row count sets
                // y_half, and each row's own length sets x_half and the x offset, using the same
                // centring rules as SetTiles.
                int y_half = json["mapData"].Count / 2;
                for(int i=0; i<json["mapData"].Count; i++)
                {
                    // An entry of mapData that is not an array is skipped and adds no row.
                    if(json["mapData"][i].IsArray)
                    {
                        int x_half = json["mapData"][i].Count / 2;
                        List<Tile> row = new List<Tile>();

                        for(int j=0; j<json["mapData"][i].Count; j++)
                        {
                            // count_object runs across all rows, so a saved map must not hold more
                            // cells than the pool; a larger map runs past the end of m_objectPool.
                            m_objectPool [count_object].SetActive (true);
                            Tile temp = m_objectPool [count_object].GetComponent<Tile> ();

                            var offset_x = 0;
                            var offset_y = 0;
                            if (json["mapData"][i].Count %2 == 0) {
                                offset_x = 1;
                            }
                            if (json["mapData"].Count %2 == 0) {
                                offset_y = 1;
                            }

                            if (temp.m_rectTransform != null)
                                temp.m_rectTransform.anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y);
                            else
                                temp.GetComponent<RectTransform>().anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y);

                            temp.ResetTile ();
                            // Row-major numbering uses each row's own length.
                            temp.m_tileNum = i * json["mapData"][i].Count + j;
                            temp.m_pos = new Vector2 (j, i);
                            temp.name = "Tile " + (i * json["mapData"][i].Count + j);
                            row.Add (temp);
                            // The saved walls and type are applied after ResetTile and after the
                            // tile has joined its row.
                            LoadTileData(temp, json["mapData"][i][j]);
                            count_object++;
                        }
                        m_tiles.Add(row);
                    }
                }
            }
        }

        // The line layers, cleared at the top, are redrawn empty; then MazeGenerator.FindLoadPath
        // runs, which needs MazeGenerator.Instance to exist.
        DrawLines();
        MazeGenerator.Instance.FindLoadPath ();
    }
    /// <summary>
    /// Loads a saved board for play: refits the camera and collider for bSize, resets everything
    /// through ResetTiles, rebuilds the tiles from the JSON, recentres the camera, starts the game,
    /// and sets up the overlays for the current mode.
    /// </summary>
    public void LoadGameMap (JSONObject json)
    {
        ClearLineData();
        if(json["bSize"] != null && !json["bSize"].IsNull)
            m_boardSize = (int)json["bSize"].n;

        float multi = 1;  
        multi = ((float)Screen.height / (float)Screen.width)/1.775f;
        if (multi < 1) {
            multi = 1;
        }

        m_camera.orthographicSize = (10 + (m_boardSize - 5) * 1.8f) * multi;

        float checkSize = (11 + (m_boardSize - 5) * 1.8f) * multi;
        GameManager.Instance.GetComponent<BoxCollider2D>().size = new Vector2(checkSize*1.5f, checkSize*2);

        // ResetTiles builds a default board of m_boardSize through SetTiles; the lines below clear
        // m_tiles again and rebuild it from mapData, taking pool objects in the same order.
        ResetTiles();

        m_start.gameObject.SetActive(false);
        m_start.GetComponent<Mouse>().SetArrow(new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>());
        // Also turns the marker's m_rookie child back to zero rotation, a step LoadMap does not
        // take.
        m_start.GetComponent<Mouse>().m_rookie.localRotation = Quaternion.Euler(new Vector3(0,0,0));
        m_start.SetParent (this.transform);
        m_end.gameObject.SetActive(false);
        m_end.SetParent (this.transform);
        Static.s_selectedTile = TileType.None;
        SetEasyTouch(true);

        m_tiles.Clear();

        m_tileParent.GetComponent<GridLayoutGroup>().constraintCount = m_boardSize;

        if(m_tileParent.childCount > 0)
        {
            for (int i = m_tileParent.childCount-1; i >= 0 ; i--) 
            {
                if (m_tileParent.GetChild (i).gameObject.activeSelf) {
                    m_tileParent.GetChild (i).gameObject.SetActive(false);
                }
            }
        }

        int count_object = 0;
        if(json["mapData"] != null && !json["mapData"].IsNull)
        {
            if(json["mapData"].IsArray)
            {
                int y_half = json["mapData"].Count / 2;
                for(int i=0; i<json["mapData"].Count; i++)
                {
                    if(json["mapData"][i].IsArray)
                    {
                        int x_half = json["mapData"][i].Count / 2;
                        List<Tile> row = new List<Tile>();

                        for(int j=0; j<json["mapData"][i].Count; j++)
                        {
                            m_objectPool [count_object].SetActive (true);
                            Tile temp = m_objectPool [count_object].GetComponent<Tile> ();

                            var offset_x = 0;
                            var offset_y = 0;
                            if (json["mapData"][i].Count %2 == 0) {
                                offset_x = 1;
                            }
                            if (json["mapData"].Count %2 == 0) {
                                offset_y = 1;
                            }

                            if (temp.m_rectTransform != null)
                                temp.m_rectTransform.anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y);
                            else
                                temp.GetComponent<RectTransform>().anchoredPosition = new Vector2((j - x_half) * 2 + offset_x , (i - y_half) * 2 + offset_y);

                            // No ResetTile call is made per tile here. The tiles keep the state
                            // left by the SetTiles pass inside ResetTiles, which reset the first
                            // pool objects for a board of bSize.
                            temp.m_tileNum = i * json["mapData"][i].Count + j;
                            temp.m_pos = new Vector2 (j, i);
                            temp.name = "Tile " + (i * json["mapData"][i].Count + j);
                            row.Add (temp);
                            LoadTileData(temp, json["mapData"][i][j]);
                            count_object++;
                        }
                        m_tiles.Add(row);
                    }
                }
            }
        }

        // The camera moves down in proportion to its size: an orthographic size of 10 gives y =
        // -0.72 and a size of 19 gives about -1.37, with z at -10.
        float multiMove = m_camera.orthographicSize / 10f;
        m_camera.transform.position = new Vector3(0, multiMove*-0.72f, -10);

        DrawLines();

        // GameStart is called only after the tiles and the lines exist.
        GameManager.Instance.GameStart();

        // Dark mode sets m_isMoving, which ShowHint checks, until the first fade completes. The
        // overlay material fades to transparent from 0.5 s to 1 s, which clears m_isMoving, then
        // back to opaque linearly from 1 s to 4 s. The marker masks grow from zero scale to full
        // size between 1.3 s and 1.8 s.
        if (Static.s_gameMode == GameMode.DarkMode)
        {
            GameManager.Instance.m_isMoving = true;
            if(m_shadowBg != null)
            {                
                m_shadowBg.SetActive(true);
                m_shadowBg.GetComponent<Image>().material.DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete( () => GameManager.Instance.m_isMoving = false);
                m_shadowBg.GetComponent<Image>().material.DOFade(1f, 3f).SetEase(Ease.Linear).SetDelay(1f).OnComplete( () => {});
            }
            
            if(m_start.GetComponent<Mouse>().m_reverseMask != null) 
            {
                m_start.GetComponent<Mouse>().m_reverseMask.SetActive(true);
                m_start.GetComponent<Mouse>().m_reverseMask.transform.localScale = Vector3.zero;
                m_start.GetComponent<Mouse>().m_reverseMask.transform.DOScale(new Vector3(1,1,1), 0.5f).SetDelay(1.3f);
            }
            if(m_start.GetComponent<Mouse>().m_endReverseMask != null) 
            {
                m_start.GetComponent<Mouse>().m_endReverseMask.SetActive(true);
                m_start.GetComponent<Mouse>().m_endReverseMask.transform.localScale = Vector3.zero;
                m_start.GetComponent<Mouse>().m_endReverseMask.transform.DOScale(new Vector3(1,1,1), 0.5f).SetDelay(1.3f);
            }
        }
        else
        {
            // Other modes hide the overlay and both masks; Time mode also shows the timer object,
            // though its animator is not enabled here.
            if(m_shadowBg != null)
               m_shadowBg.SetActive(false);   
            if(m_start.GetComponent<Mouse>().m_reverseMask != null) 
                m_start.GetComponent<Mouse>().m_reverseMask.SetActive(false);
            if(m_start.GetComponent<Mouse>().m_endReverseMask != null) 
                m_start.GetComponent<Mouse>().m_endReverseMask.SetActive(false);
            if (Static.s_gameMode == GameMode.Time)
            {
                   if(m_timer != null)
                    m_timer.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Empties every layer's segments and colours plus m_posChecker but draws nothing, so DrawLines
    /// must follow to clear the screen. Start must already have filled m_drawLines and
    /// m_drawLineColors with m_maxLines entries.
    /// </summary>
    public void ClearLineData()
    {
        for (int i=0; i<m_maxLines; i++) {
            m_drawLines [i].Clear();
            m_drawLineColors [i].Clear();
        }
        m_posChecker.Clear();
    }

    /// <summary>
    /// Pushes m_drawLines into the VectorLines: a layer with n segments is resized to 2n points,
    /// laid out as the start and end of each segment in turn, so 3 segments give 6 points. An empty
    /// layer is resized to 0 and drawn, which clears it.
    /// </summary>
    public void DrawLines()
    {
        for (int i=0; i<m_maxLines; i++) {

            if (m_drawLines[i].Count > 0)
            {
                m_drawLine[i].Resize(m_drawLines[i].Count * 2);
                int points2 = 0;
                for (int j=0; j<m_drawLines[i].Count; j++) {
                    m_drawLine[i].points2[points2++] = m_drawLines[i][j][0];
                    m_drawLine[i].points2[points2++] = m_drawLines[i][j][1];
                }
                // Per-segment colours are applied first, then m_lineColor. The texture comes from
                // ObjectController.Instance, which must be non-null whenever a layer has segments.
                m_drawLine[i].SetColors(m_drawLineColors[i]);
                m_drawLine[i].SetColor (m_lineColor);
                if(ObjectController.Instance.m_lineTexture != null)
                    m_drawLine[i].texture = ObjectController.Instance.m_lineTexture;
                m_drawLine[i].Draw();    
            } else
            {
                m_drawLine[i].Resize(0);
                m_drawLine[i].Draw();
            }
        }
    }

    /// <summary>
    /// Reads one [type, wall0, wall1, ...] array, and a Start or End type also places the matching
    /// marker on this tile. Each element from index 1 on sets wall i - 1; only the values 0 and 1
    /// are applied, any other number leaves that wall as it was, and a non-array entry changes
    /// nothing.
    /// </summary>
    private void LoadTileData(Tile tile, JSONObject json)
    {
        if(json.IsArray)
        {
            if ((int)json[0].n == (int)TileType.Start)
            {
                tile.m_tileType = TileType.Start;
                m_start.gameObject.SetActive(true);
                m_start.SetParent(tile.transform);
                m_start.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            } else if ((int)json[0].n == (int)TileType.End)
            {
                tile.m_tileType = TileType.End;
                m_end.gameObject.SetActive(true);
                m_end.SetParent(tile.transform);
                m_end.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            }

            for(int i=1; i<json.Count; i++)
            {
                if ((int)json[i].n == 0)
                {
                    tile.SetWall(i-1, false, false);
                }
                else if ((int)json[i].n == 1)
                {
                    tile.SetWall(i-1, true, false);
                }
            }
        }
    }
    #endregion Load Maze & Tiles

    /// <summary>
    /// Spends one hint and animates the first part of a route from the Start marker, or opens the
    /// shop instead.
    /// </summary>
    public void ShowHint()
    {
        if(ObjectController.Instance != null && ObjectController.Instance.m_popupShop != null)
        {
            // index ends as the last active entry of m_canvas; if that entry is 0, 1 or 2, the
            // shop popup opens and no hint is spent.
            int index = -1;
            for(int i=0; i<ObjectController.Instance.m_canvas.Length; i++)
            {
                if (ObjectController.Instance.m_canvas[i].activeSelf)
                    index = i;
            }
            if (index == 0)
            {
                ObjectController.Instance.m_popupShop.SetActive(true);
                return;
            } else if (index == 1)
            {
                ObjectController.Instance.m_popupShop.SetActive(true);
                return;
            }
            else if (index == 2)
            {
                ObjectController.Instance.m_popupShop.SetActive(true);
                return;
            }
        }

        // m_isMoving is set just below, so a second call before something clears it returns here.
        if(GameManager.Instance == null || GameManager.Instance.m_isMoving)
            return;

        // With no hints left the shop opens. Otherwise the count drops by one, is held at 0 or
        // more, and is saved before the route is found.
        if (Static.s_hintCount == 0) {
            if (ObjectController.Instance != null && ObjectController.Instance.m_popupShop != null) {
                ObjectController.Instance.m_popupShop.SetActive (true);
            }
            return;
        }
        Static.s_hintCount--;
        if (Static.s_hintCount < 0) {
            Static.s_hintCount = 0;
        }
        Static.SaveUserData ();
        if(ObjectController.Instance != null)
            ObjectController.Instance.SetHintText ();

        GameManager.Instance.m_isMoving = true;
        Tile[] path = FindPath ();
        List<Tile> pathList = new List<Tile> ();

        int showHintCount = 0;
        // The hint length comes from the route recorded by Replay. With m_pathCount 8 and a new
        // path of 8 entries, showHintCount is 8 - 2 - 2 = 4, so indices 7 down to 4 are taken; the
        // loop walks from the start end of the array, and Contains drops the doubled start tile,
        // leaving the start plus two steps. A negative result is clamped to 0, which takes the
        // whole path.
        showHintCount = path.Length - m_pathCount/3 - 2;
        if (showHintCount < 0) {
            showHintCount = 0;
        }
        for (int i=path.Length - 1; i>=showHintCount; i--){
            if (!pathList.Contains(path[i])) {
                pathList.Add(path[i]);
            }
        }
        GameManager.Instance.MoveHintWithDelay(pathList);
    }

    /// <summary>
    /// Draws the whole route found by FindPath in red: each consecutive pair of path tiles becomes
    /// one segment between their world positions, ordered from End toward the start.
    /// </summary>
    public void DrawHint()
    {
        Tile[] path = FindPath ();

        List<List<Vector2>> drawHint = new List<List<Vector2>> ();
        for (int i=0; i<path.Length; i++) {
            if (i+1 < path.Length) {
                List<Vector2> vecList = new List<Vector2>();
                vecList.Add (path [i].transform.position);
                vecList.Add (path [i+1].transform.position);
                drawHint.Add (vecList);
            }
        }

        m_drawHint.Resize(drawHint.Count * 2);
        m_drawHint.SetColor(new Color32(255, 0, 0, 255));
        int points2 = 0;
        for (int j = 0; j<drawHint.Count; j++) {

            // Vertical and horizontal segments are lengthened by 0.15 at each end, so neighbouring
            // segments overlap at corners: a segment from y = 4 to y = 2 becomes 4.15 to 1.85.
            if (drawHint [j] [0].x == drawHint [j] [1].x) {
                if (drawHint [j] [0].y > drawHint [j] [1].y) {
                    drawHint[j][0] = new Vector2(drawHint[j][0].x, drawHint[j][0].y+0.15f);
                    drawHint[j][1] = new Vector2(drawHint[j][1].x, drawHint[j][1].y-0.15f);
                } else {
                    drawHint[j][0] = new Vector2(drawHint[j][0].x, drawHint[j][0].y-0.15f);
                    drawHint[j][1] = new Vector2(drawHint[j][1].x, drawHint[j][1].y+0.15f);
                }
            }
            // This test runs after the vertical one, whose change makes the two y values differ,
            // so no segment is adjusted twice; the zero-length segment from the doubled start tile
            // takes only the vertical branch.
            if (drawHint [j] [0].y == drawHint [j] [1].y) {
                if (drawHint [j] [0].x > drawHint [j] [1].x) {
                    drawHint[j][0] = new Vector2(drawHint[j][0].x+0.15f, drawHint[j][0].y);
                    drawHint[j][1] = new Vector2(drawHint[j][1].x-0.15f, drawHint[j][1].y);
                } else {
                    drawHint[j][0] = new Vector2(drawHint[j][0].x-0.15f, drawHint[j][0].y);
                    drawHint[j][1] = new Vector2(drawHint[j][1].x+0.15f, drawHint[j][1].y);
                }
            }
            m_drawHint.points2[points2++] = drawHint[j][0];
            m_drawHint.points2[points2++] = drawHint[j][1];
        }
        m_drawHint.Draw();
    }

    /// <summary>
    /// Clears the red hint line by resizing it to no points and redrawing.
    /// </summary>
    public void EraseHint()
    {
        m_drawHint.Resize(0);
        m_drawHint.Draw();
    }

    /// <summary>
    /// Check if the position score is inside of the board.
    /// </summary>
    /// <param name="pos">The input position score.</param>
    private bool IsInside(Vector2 pos)
    {
        // Tests the row first so m_tiles is indexed only with a valid row, then tests x against
        // that row's own length, because loaded maps can have rows of different widths.
        return pos.y >= 0 && pos.y < m_tiles.Count && pos.x >= 0 && pos.x < m_tiles[(int)pos.y].Count;
    }

    /// <summary>
    /// Route length recorded by Replay, including the doubled start tile; ShowHint derives the hint
    /// length from it.
    /// </summary>
    int m_pathCount = 0;
    /// <summary>
    /// Returns the path as an array in stack order, so index 0 is the End tile and the last index
    /// is the start. If m_start is not parented to a board tile, PathChecker gets null and only an
    /// empty array comes back; so does a board whose End can't be reached.
    /// </summary>
    public Tile[] FindPath()
    {
        // The stack is shared with PathChecker and emptied on every call, so each call returns a
        // new random route.
        m_findPath.Clear();
        Tile startPathNode = null;
        var startTile = m_start.transform.parent.GetComponent<Tile>(); // where to start the path search from

        // The start tile is looked up by reference in m_tiles, so only a tile on the current board
        // is accepted. It is pushed here and again by PathChecker's first step, which is why the
        // start appears twice at the end of the array.
        for (int i = 0; i < m_tiles.Count; i++)
        {
            int index = m_tiles[i].FindIndex(x => object.ReferenceEquals(x, startTile));
            if (index >= 0)
            {
                m_findPath.Push(m_tiles[i][index]);
                startPathNode = m_tiles[i][index];
                break;
            }
        }

        PathChecker(startPathNode);
        return m_findPath.ToArray() ;

    }

    // The path check function.
    private void PathChecker(Tile currentTile)
    {
        // Unity's bool conversion treats a null Tile as false, so a missing start skips the search
        // and leaves the stack empty.
        if (currentTile)
        {
            bool searching = true;
            List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection> directions = new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>();

            // Set the current Tile as a checked path.
            currentTile.m_isPathChecked = true;

            // Randomised depth-first walk. It stops on reaching an End tile, or with an empty
            // stack once backtracking has passed the start, when no End can be reached.
            while (searching)
            {
                // Each pass lists the open, in-bounds, unvisited neighbours of the current tile.
                directions = CheckDirection(currentTile);
                // if there is a possible Direction to check, select random.
                if (directions.Count > 0)
                {
                    // One neighbour is chosen at random, so repeated searches on the same board
                    // can return different routes.
                    int randIndex = Random.Range(0, directions.Count);
                    // Find the random direction from the list.
                    int dirIndex = m_dirList.FindIndex(x => x == directions[randIndex]);
                    if (dirIndex >= 0)
                    {
                        // The tile being left is pushed and its neighbour becomes current, so the
                        // current tile is not on the stack until it is left. Reaching any tile
                        // typed End pushes that tile on top and ends the search.
                        m_findPath.Push(currentTile);
                        Vector2 nextPos = currentTile.m_pos + m_dirPos[dirIndex];
                        // Set the currentTile as the next position's Tile.
                        currentTile = m_tiles[(int)nextPos.y][(int)nextPos.x];
                        currentTile.m_isPathChecked = true;
                        if (currentTile.m_tileType == TileType.End) {
                            m_findPath.Push(currentTile);
                            searching = false;
                            break;
                        }
                    }
                }
                else
                {
                    // At a dead end the previous tile is popped and becomes current again. The
                    // dead branch keeps its visited flags, so the walk never re-enters it. When
                    // backtracking empties the stack, no End could be reached and the result is
                    // empty.
                    if (m_findPath.Count == 0)
                        break;
                    currentTile = m_findPath.Pop();
                    currentTile.SetOriginColor();
                }
            }

            // All visited flags are cleared afterwards, because CheckDirection treats a flagged
            // tile as visited and leftover flags would block later searches.
            for (int i = 0; i < m_tiles.Count; i++)
            {
                for (int j = 0; j < m_tiles[i].Count; j++)
                {
                    if (m_tiles[i][j].m_isPathChecked) {
                        m_tiles[i][j].m_isPathChecked = false;
                    }
                }
            }
        }
    }

    // Return the list of possible path direction.
    List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection> CheckDirection(Tile tile)
    {
        // Index i ties together wall m_isWall[i], direction m_dirList[i] and step m_dirPos[i], so
        // walls must be stored Left, Right, Up, Down. A direction counts only if its wall is open
        // and the neighbour is on the board and not yet visited.
        List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection> listToReturn = new List<HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection>();

        for (int i = 0; i < m_dirList.Count; i++)
        {
            if (!tile.m_isWall[i])
            {
                Vector2 nextPos = tile.m_pos + m_dirPos[i];
                if (IsInside(nextPos))
                {
                    if (!m_tiles[(int)nextPos.y][(int)nextPos.x].m_isPathChecked)
                    {
                        listToReturn.Add(m_dirList[i]);
                    }
                }
            }
        }
        return listToReturn;
    }

    /// <summary>
    /// Both switch methods pass the target index and the callback to m_switcher unchanged.
    /// </summary>
    public void OnSwitch(int index, System.Action done)
    {
        m_switcher.OnSwitch(index, done);      
    }

    public void OnReSwitch(int index, System.Action done)
    {
        m_switcher.OnReSwitch(index, done);      
    }
}
