/*
 * Runs the maze editor against a local MapServer that the game reaches through http_proxy. The
 * tests check board-size stepping, maze generation, wall editing, Start and End placement, and the
 * saving, loading, deleting and exporting of maps. They also round-trip a map through LoadMap or
 * the game's level loading and then SaveMap. Each test creates a Server before the editor opens,
 * so every request goes to it, and disposes it at the end to clear the variable and restore the
 * data path. Perfect, Dist and Open check a generated board by a breadth-first search over its
 * open sides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Vectrosity;
using Xunit;

public class EditorTests
{
    // A map server the game reaches as http_proxy (a closed port when dead); restores dataPath at the end.
    sealed class Server : IDisposable
    {
        readonly MapServer s = new MapServer(0);
        /// <summary>
        /// The data path is kept so that Dispose can undo Export's change.
        /// </summary>
        readonly string data = Player.DataPath;

        public Server(bool dead = false)
        {
            if (dead)
                s.Dispose();
            // The WWW stub reads http_proxy on each request, so every game post, whatever its
            // host, goes to this server.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + s.Port);
        }

        public void Dispose()
        {
            s.Dispose();
            Environment.SetEnvironmentVariable("http_proxy", null);
            Player.DataPath = data;
        }

        /// <summary>
        /// The host in the URL is not resolved, because the request goes to the proxy, which is the
        /// server. The JSON info is sent base64-encoded in map_info, and the reply is parsed as
        /// JSON.
        /// </summary>
        JSONObject Ask(string path, string info)
        {
            using HttpClient c = new HttpClient(new HttpClientHandler { Proxy = new WebProxy("http://127.0.0.1:" + s.Port) });
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["map_info"] = DGMisc.EncodeBase64(info) });
            return new JSONObject(c.PostAsync("http://maps.example/Maze/" + path, form).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The map text is zipped and base64-encoded inside map_data, and Ask then encodes the
        /// whole JSON again. name is a board size such as "5".
        /// </summary>
        public void Put(string name, string map) =>
            Ask("save_maze_map", "{\"map_name\":\"" + name + "\",\"map_data\":\"" + DGMisc.EncodeBase64(Zipper.ZipString(map)) + "\"}");

        /// <summary>
        /// Undoes Put's encoding for each entry of map_list, in the order the server lists them.
        /// </summary>
        public string[] Maps(string name)
        {
            JSONObject list = Ask("load_maze_map", "{\"map_name\":\"" + name + "\"}")["map_list"];
            return Enumerable.Range(0, list.Count).Select(i => Zipper.UnzipString(DGMisc.DecodeBase64(list[i]["map_data"].str))).ToArray();
        }

        // Points Application.dataPath at a temp folder holding Resources/Maps; returns that Maps folder.
        public string Export()
        {
            // A new folder on each call keeps runs from seeing one another's files.
            Player.DataPath = Path.Combine(Path.GetTempPath(), "maze-tests", Guid.NewGuid().ToString("N"));
            return Directory.CreateDirectory(Path.Combine(Player.DataPath, "Resources", "Maps")).FullName;
        }
    }

    static TileManager B => TileManager.Instance;
    static List<Tile> Tiles => B.m_tiles.SelectMany(r => r).ToList();
    /// <summary>
    /// Tiles are flattened row by row, so on a 5-wide board T(7) is row 1, column 2, and T(12) is
    /// the tile above it in row 2.
    /// </summary>
    static Tile T(int n) => Tiles[n];
    static string Label(string name) => Host.Find("EditorUI/" + name).GetComponent<UnityEngine.UI.Text>().text;
    /// <summary>
    /// The board as the JSON text SaveMap gives; the tests compare this with server and file
    /// contents.
    /// </summary>
    static string Map => B.SaveMap().Print();
    static bool Loading => CanvasMain.Instance.m_panelLoading.activeSelf;
    static Transform Rows => Host.Find("LoadPopup(Clone)/Panel/List").transform;

    // Through the level list's Editor button, or straight into the registered scene.
    static void Editor(bool viaButton = true)
    {
        if (viaButton)
        {
            World.Start(firstRun: false);
            World.Run("click Title/Play", "wait 2", "tap Normal 1", "wait 2", "click Level/Editor");
        }
        else
        {
            World.Reset(false);
            Player.Frame();
            SceneManager.LoadScene("Editor");
        }
        World.Run("wait 0.2");
        Assert.Equal("Editor", Player.ActiveScene);
    }

    static IEnumerable<Tile> Open(Tile t)
    {
        // Side k is 0 left, 1 right, 2 top (y + 1) and 3 bottom (y - 1).
        int[] dx = { -1, 1, 0, 0 }, dy = { 0, 0, 1, -1 };
        for (int k = 0; k < 4; k++)
        {
            if (t.m_isWall[k])
                continue;
            int x = (int)t.m_pos.x + dx[k], y = (int)t.m_pos.y + dy[k];
            // An open side on the board's edge fails the test.
            Assert.True(y >= 0 && y < B.m_tiles.Count && x >= 0 && x < B.m_tiles[y].Count, "open border");
            Tile n = B.m_tiles[y][x];
            // k ^ 1 is the opposite side (0 and 1, 2 and 3), so each opening must match on the
            // neighbour.
            Assert.False(n.m_isWall[k ^ 1], "wall on one side only");
            yield return n;
        }
    }

    // Asserts a perfect maze (all tiles reachable, tiles-1 passages) with one Start and one End;
    // returns the tiles of its only route from Start to End.
    static HashSet<Tile> Perfect()
    {
        List<Tile> tiles = Tiles;
        Tile start = Assert.Single(tiles, t => t.m_tileType == TileType.Start);
        Tile end = Assert.Single(tiles, t => t.m_tileType == TileType.End);
        Dictionary<Tile, int> dist = Dist(start);
        // Every tile must be reachable from Start.
        Assert.Equal(tiles.Count, dist.Count);
        // Each passage is counted from both of its tiles. A 5-by-6 board of 30 tiles must
        // therefore have 29 passages, or 58 open sides, and with all tiles reached this leaves no
        // loop.
        Assert.Equal(2 * (tiles.Count - 1), tiles.Sum(t => Open(t).Count()));
        var route = new HashSet<Tile> { end };
        // Walks back from End to a neighbour one step nearer to Start; the increment adds each
        // tile, including Start.
        for (Tile t = end; t != start; route.Add(t))
            t = Open(t).First(n => dist[n] == dist[t] - 1);
        return route;
    }

    static Dictionary<Tile, int> Dist(Tile start)
    {
        var dist = new Dictionary<Tile, int> { [start] = 0 };
        var queue = new Queue<Tile>(dist.Keys);
        while (queue.Count > 0)
        {
            Tile t = queue.Dequeue();
            // Breadth-first order gives each tile its fewest steps from Start.
            foreach (Tile n in Open(t).Where(n => !dist.ContainsKey(n)).ToList())
            {
                dist[n] = dist[t] + 1;
                queue.Enqueue(n);
            }
        }
        return dist;
    }

    [Fact]
    public void PrevAndNextStepTheBoardSizeWithWrapAroundAndShowTheServersMapCount()
    {
        using var s = new Server();
        s.Put("5", "a");
        Editor();
        // One size-5 map is on the server, so the count shows 001.
        Assert.Equal("001", Label("MapCount"));
        World.Run("click EditorUI/Next", "wait 0.2");
        // Next from 5 gives size 6, with 7 rows of 6 tiles and no maps. Two Prevs pass 5 and wrap
        // to 50 (60 rows of 50), and Next from 50 wraps back to 5.
        Assert.Equal(("Horizontal 6", "000", 7, 6), (Label("BoardSize"), Label("MapCount"), B.m_tiles.Count, B.m_tiles[0].Count));
        World.Run("click EditorUI/Prev", "click EditorUI/Prev", "wait 0.2");
        Assert.Equal(("Horizontal 50", 60, 50), (Label("BoardSize"), B.m_tiles.Count, B.m_tiles[0].Count));
        World.Run("click EditorUI/Next", "wait 0.2");
        Assert.Equal(("Horizontal 5", "001", 6), (Label("BoardSize"), Label("MapCount"), B.m_tiles.Count));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void GenerateMakesAPerfectMazeFromLeftStartToRightEndAndDrawsItsSolution()
    {
        using var s = new Server();
        Editor();
        World.Run("click EditorUI/Generate");
        HashSet<Tile> route = Perfect();
        // On the 5-wide board, Start is in column 0 and End in column 4.
        Assert.Equal(0, Tiles.First(t => t.m_tileType == TileType.Start).m_pos.x);
        Assert.Equal(4, Tiles.First(t => t.m_tileType == TileType.End).m_pos.x);
        List<Vector2> hint = VectorLine.all.Last(l => l.name == "Hint").drawnPoints;
        // Each drawn hint point is matched to its nearest tile, and those tiles must be exactly
        // the maze's one route.
        Assert.True(route.SetEquals(hint.Select(p => Tiles.OrderBy(t => ((Vector2)t.transform.position - p).magnitude).First())));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void TappingAWallTogglesItOnBothSidesDraggingRemovesWallsAndStartAndEndArePlacedOnce()
    {
        using var s = new Server();
        Editor();
        World.Run("tap Tile 7/TopB");
        // Tapping tile 7's top opens side 2 on tile 7, side 3 on tile 12, and hides the wall
        // image.
        Assert.False(T(7).m_isWall[2] || T(12).m_isWall[3] || T(7).m_imageWall[2].enabled);
        World.Run("tap Tile 7/TopB", "tap Tile 2/BottomB");
        // A second tap closes it again, and tapping tile 2's bottom closes the wall between tiles
        // 2 and 7.
        Assert.True(T(7).m_isWall[2] && T(12).m_isWall[3] && T(2).m_isWall[3]);
        // A drag from one wall over another removes both, and dragging over an open wall never adds it back.
        World.Run("swipe Right Tile 7/RightB to Tile 8/RightB");
        // The drag crosses walls 7|8 and 8|9 and opens both.
        Assert.False(T(7).m_isWall[1] || T(8).m_isWall[0] || T(8).m_isWall[1] || T(9).m_isWall[0]);
        World.Run("swipe Right Tile 7/RightB to Tile 8/RightB");
        Assert.False(T(8).m_isWall[1] || T(9).m_isWall[0]);
        World.Run("click EditorUI/Start", "tap Tile 12", "tap Tile 13", "click EditorUI/End", "tap Tile 3");
        // Start was tapped on 12 and then 13; only 13 keeps it, and the Start marker is moved
        // under it.
        Assert.Equal(new[] { 13 }, Tiles.Where(t => t.m_tileType == TileType.Start).Select(t => t.m_tileNum));
        Assert.Equal(new[] { 3 }, Tiles.Where(t => t.m_tileType == TileType.End).Select(t => t.m_tileNum));
        Assert.Same(T(13).transform, B.m_start.parent);
        Assert.Same(T(3).transform, B.m_end.parent);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void SaveSendsTheBoardToTheMapServerAndShowsTheNewCount()
    {
        using var s = new Server();
        Editor();
        World.Run("click EditorUI/Generate", "click EditorUI/Save", "wait 0.2");
        // The one saved map raises the size-5 count to 001.
        Assert.Equal("001", Label("MapCount"));
        Assert.False(Loading);
        Assert.Equal(new[] { Map }, s.Maps("5"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void LoadPopupListsThisSizesMapsLoadsOneAndDeletesTheTickedOnes()
    {
        using var s = new Server();
        Editor();
        s.Put("6", "other size");
        World.Run("click EditorUI/Generate", "click EditorUI/Save", "wait 0.2");
        string maze = Map;
        // After Reset, only Start is placed, so this saved map has no End.
        World.Run("click EditorUI/Reset", "click EditorUI/Start", "tap Tile 0", "click EditorUI/Save", "wait 0.2");
        string closed = Map;
        World.Run("click EditorUI/Load", "wait 0.2");
        // The test expects one number sequence across sizes: the size-6 map stored first is 6_1,
        // so the two size-5 saves are 5_2 and 5_3. Only size 5 is listed.
        Assert.Equal(new[] { "5_2", "5_3" }, Rows.Cast<Transform>().Select(r => r.GetComponent<LoadList>().m_textMapName.text));
        World.Run("click Image-List(Clone)/Load");
        Assert.Equal(maze, Map);
        // Ticking 5_2 and pressing Delete removes it from the list and from the server.
        World.Run("toggle Image-List(Clone)/Check", "click LoadPopup(Clone)/Panel/Delete", "wait 0.2");
        Assert.Equal(new[] { "5_3" }, Rows.Cast<Transform>().Select(r => r.GetComponent<LoadList>().m_textMapName.text));
        Assert.Equal(new[] { closed }, s.Maps("5"));
        // A map whose Start can reach no End loads too.
        World.Run("click Image-List(Clone)/Load");
        Assert.Equal(closed, Map);
        // Opened again after a size change, it lists that size's maps.
        World.Run("click LoadPopup(Clone)/Panel/Close", "click EditorUI/Next", "wait 0.2", "click EditorUI/Load", "wait 0.2");
        Assert.Equal(new[] { "6_1" }, Rows.Cast<Transform>().Select(r => r.GetComponent<LoadList>().m_textMapName.text));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void ExportWritesTheSavedMapsIntoResourcesMaps()
    {
        using var s = new Server();
        Editor();
        string maps = s.Export();
        World.Run("click EditorUI/Generate", "click EditorUI/Save", "wait 0.2", "click EditorUI/Export", "wait 0.2");
        // The one saved size-5 map becomes N_00000.txt, with the same text that SaveMap gives.
        Assert.Equal(new[] { "N_00000.txt" }, Directory.GetFiles(maps).Select(Path.GetFileName));
        Assert.Equal(Map, File.ReadAllText(Path.Combine(maps, "N_00000.txt")));
        Assert.False(Loading);
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void HomeReturnsToTheTitle()
    {
        using var s = new Server();
        Editor();
        World.Run("click EditorUI/Home", "wait 1");
        Assert.Equal("GameScene", Player.ActiveScene);
        Assert.True(ObjectController.Instance.m_canvas[0].activeSelf);
        Assert.NotNull(Host.Find("Title/Play"));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void GeneratedMazesArePerfectOnWiderBoardsAfterResetAndFindPathWalksFromStartToEnd()
    {
        using var s = new Server();
        Editor(viaButton: false);
        foreach (int size in new[] { 8, 12 })
        {
            // Steps up with Next until the board is this size; sizes start at 5 on entry.
            while (B.m_boardSize < size)
                World.Run("click EditorUI/Next", "wait 0.1");
            for (int i = 0; i < 2; i++)
            {
                World.Run("click EditorUI/Reset", "click EditorUI/Generate");
                HashSet<Tile> route = Perfect();
                Tile[] path = B.FindPath();
                // FindPath lists End first and Start last. A step either repeats the previous tile
                // or moves through an open side.
                Assert.Equal(TileType.End, path[0].m_tileType);
                Assert.Equal(TileType.Start, path[^1].m_tileType);
                Assert.True(route.SetEquals(path));
                for (int j = 1; j < path.Length; j++)
                    Assert.True(path[j] == path[j - 1] || Open(path[j]).Contains(path[j - 1]));
                if (size == 8)
                    Assert.True(path[^1].m_pos.x < 3 && path[0].m_pos.x >= 5);
            }
        }
        // On a board this wide Start and End may fall on one tile; End must go elsewhere.
        for (int i = 0; i < 1000; i++)
        {
            // Repeated on the 12-wide board; each call must leave exactly one Start and one End.
            B.SetStartEndPoint();
            Assert.Single(Tiles, t => t.m_tileType == TileType.Start);
            Assert.Single(Tiles, t => t.m_tileType == TileType.End);
        }
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void AMapRoundTripsThroughLoadMapOrLoadGameMapAndSaveMap()
    {
        using var s = new Server();
        string text = Resources.Load<TextAsset>("Maps/N_00000").text.Trim();
        JSONObject json = new JSONObject(text);
        void Check()
        {
            foreach (Tile t in Tiles)
            {
                // mapData is indexed [row][column], and each cell holds the type followed by the
                // four sides in Open's order, with 1 meaning a wall.
                JSONObject cell = json["mapData"][(int)t.m_pos.y][(int)t.m_pos.x];
                Assert.Equal((TileType)(int)cell[0].n, t.m_tileType);
                Assert.Equal(Enumerable.Range(1, 4).Select(k => cell[k].n == 1), t.m_isWall);
            }
            // The Start and End markers must sit on the tiles of those types.
            Assert.Equal(TileType.Start, B.m_start.parent.GetComponent<Tile>().m_tileType);
            Assert.Equal(TileType.End, B.m_end.parent.GetComponent<Tile>().m_tileType);
            Assert.Equal(text, Map);
            Assert.Empty(Player.Errors);
        }
        // A map loaded over a generated board (the Load popup's case) must not keep its old Start or End.
        Editor(viaButton: false);
        World.Run("click EditorUI/Generate");
        B.LoadMap(json);
        Check();
        World.Start(firstRun: false);
        // Level 1 loads Maps/N_00000 in the game scene, and the same map must come out.
        World.Run("click Title/Play", "wait 2", "tap Normal 1", "wait 2", "click Cell 1", "wait 2");
        Check();
    }

    [Fact]
    public void ExportFillsTheTiersNThenTThenDPerSizeAndDropsTheRest()
    {
        using var s = new Server();
        // Export is set up first, so the data path already points at the temp folder when the
        // editor loads.
        string maps = s.Export();
        s.Put("6", "6-0");
        s.Put("1", "1-0");
        for (int i = 0; i < 11; i++)
            s.Put("5", "5-" + i);
        Editor(viaButton: false);
        World.Run("click EditorUI/Export", "wait 0.2");
        // Of the eleven size-5 maps, 5-0 to 5-2 go to N, 5-3 to 5-5 to T, and 5-6 to 5-9 to D;
        // 5-10 is dropped. The size-6 map follows as N_00003, and the size-1 map is written
        // nowhere.
        var expected = new Dictionary<string, string>
        {
            ["N_00000"] = "5-0", ["N_00001"] = "5-1", ["N_00002"] = "5-2", ["N_00003"] = "6-0",
            ["T_00000"] = "5-3", ["T_00001"] = "5-4", ["T_00002"] = "5-5",
            ["D_00000"] = "5-6", ["D_00001"] = "5-7", ["D_00002"] = "5-8", ["D_00003"] = "5-9",
        };
        Assert.Equal(expected.OrderBy(e => e.Key), Directory.GetFiles(maps).OrderBy(f => f)
            .Select(f => new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(f), File.ReadAllText(f))));
        Assert.Empty(Player.Errors);
    }

    [Fact]
    public void WithNoServerSaveLoadAndExportHideTheLoadingPanelAndChangeNothing()
    {
        using var s = new Server(dead: true);
        Editor(viaButton: false);
        string maps = s.Export();
        World.Run("click EditorUI/Generate", "click EditorUI/Save", "wait 0.2");
        // The failed save changes nothing, so the count stays 000 and the loading panel is hidden
        // again.
        Assert.Equal("000", Label("MapCount"));
        Assert.False(Loading);
        World.Run("click EditorUI/Load", "wait 0.2");
        Assert.Equal(0, Rows.childCount);
        Assert.False(Loading);
        World.Run("click LoadPopup(Clone)/Panel/Close", "click EditorUI/Export", "wait 0.2");
        // With no reply, Export writes no file.
        Assert.Empty(Directory.GetFiles(maps));
        Assert.False(Loading);
        Assert.Empty(Player.Errors);
    }
}
