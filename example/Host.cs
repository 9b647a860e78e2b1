// The command interpreter of the example, shared with the tests: turns one command line into input for the
// game and the frames that follow it, and lists what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Vectrosity;

/// <summary>
/// Holds no state of its own: every value it reads or changes lives in Player or in the game's
/// singletons.
/// </summary>
public static class Host
{
    /// <summary>
    /// Splits the line at the first space into a command name, matched case-insensitively, and the
    /// trimmed rest as its argument; e.g. "swipe Left Start to End" gives name "swipe" and arg
    /// "Left Start to End". Null, blank and #-prefixed lines do nothing.
    /// </summary>
    public static void Run(string command)
    {
        string line = (command ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        int space = line.IndexOf(' ');
        string name = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (name.ToLowerInvariant())
        {
            case "click":
                Click(arg);
                // Player.Frame follows the input even when the target was missing or the handler
                // threw, so a failed command still advances the game.
                Player.Frame();
                break;
            case "toggle":
                FlipToggle(arg);
                Player.Frame();
                break;
            case "tap":
                GameObject tapped = Target(arg);
                if (tapped != null)
                    Guard(() => EasyTouch.Tap(tapped));
                Player.Frame();
                break;
            case "swipe":
                Swipe(arg);
                break;
            case "key":
                KeyCode key;
                // Enum.TryParse also accepts numeric text, so IsDefined is what rejects a number
                // that names no KeyCode member.
                if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                {
                    Player.Print("unknown key: " + arg);
                    break;
                }
                // A key press is followed by two frames, where click, toggle and tap get one.
                Player.PressKey(key);
                Player.Frame();
                Player.Frame();
                break;
            case "wait":
                float seconds;
                // Invariant culture makes "0.5" parse the same under any machine locale. Wait is
                // not followed by an extra Frame.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    Player.Print("wait needs a number of seconds: " + arg);
                    break;
                }
                Player.Wait(seconds);
                break;
            case "show":
                // Show ends every line with a newline; TrimEnd drops the last one so Split yields
                // no empty trailing item to print.
                foreach (string item in Show().TrimEnd('\n').Split('\n'))
                    Player.Print(item);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Player.Print("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// Returns the first active object in Player.Objects order whose name, full slash path or path
    /// suffix matches, else null; e.g. "Bottom/Hint" matches "HUD/Bottom/Hint", while a bare "Hint"
    /// returns whichever Hint comes first. Inactive objects are skipped, so buttons on hidden
    /// screens cannot be hit.
    /// </summary>
    public static GameObject Find(string path)
    {
        foreach (GameObject go in Player.Objects)
        {
            if (!go.activeInHierarchy)
                continue;
            string full = PathOf(go);
            // The "/" before the suffix keeps partial names out: "ext" does not match "Next", but
            // "Panel/Next" does.
            if (go.name == path || full == path || full.EndsWith("/" + path))
                return go;
        }
        return null;
    }

    /// <summary>
    /// Produces the scene name, the names of active canvases, then one line per visible text,
    /// enabled button, toggle and playing audio in depth-first order, then the maze board and any
    /// drawn vector lines.
    /// </summary>
    public static string Show()
    {
        List<string> screens = new List<string>();
        List<string> items = new List<string>();
        foreach (GameObject go in Player.Objects)
        {
            // Only roots start a walk; Walk recurses through the children itself.
            if (go.transform.parent == null)
                Walk(go, go.name, screens, items);
        }
        StringBuilder text = new StringBuilder();
        text.Append("scene " + Player.ActiveScene + "\n");
        text.Append("screens: " + string.Join(", ", screens) + "\n");
        foreach (string item in items)
            text.Append(item + "\n");
        DrawBoard(text);
        foreach (VectorLine vectorLine in VectorLine.all)
        {
            GameObject canvas = vectorLine.canvas;
            // Lines whose canvas is hidden, or that have no drawn points, are left out.
            if (canvas != null && canvas.activeInHierarchy && vectorLine.drawnPoints != null && vectorLine.drawnPoints.Count > 0)
                text.Append("line " + vectorLine.name + ": " + vectorLine.drawnPoints.Count + " points\n");
        }
        return text.ToString();
    }

    /// <summary>
    /// Find plus a printed notice on a miss, so every command reports a bad path the same way.
    /// </summary>
    static GameObject Target(string path)
    {
        GameObject go = Find(path);
        if (go == null)
            Player.Print("no active object " + path);
        return go;
    }

    static void Click(string path)
    {
        GameObject go = Target(path);
        if (go == null)
            return;
        Button button = go.GetComponent<Button>();
        // A disabled Button counts as not clickable; onClick is invoked directly, without pointer
        // events.
        if (button != null && button.enabled)
            Guard(() => button.onClick.Invoke());
        else
            Player.Print(path + " is not a clickable button");
    }

    static void FlipToggle(string path)
    {
        GameObject go = Target(path);
        if (go == null)
            return;
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
            Guard(() => toggle.isOn = !toggle.isOn);
        else
            Player.Print(path + " is not a toggle");
    }

    /// <summary>
    /// Accepts "DIR", "DIR PATH" or "DIR PATH to PATH2"; e.g. "Left Start to End" gives direction
    /// Left, target Start and over End. An empty path leaves that object null.
    /// </summary>
    static void Swipe(string arg)
    {
        int space = arg.IndexOf(' ');
        string dirName = space < 0 ? arg : arg.Substring(0, space);
        string path = space < 0 ? "" : arg.Substring(space + 1).Trim();
        EasyTouch.SwipeDirection direction;
        if (!Enum.TryParse(dirName, true, out direction) || !Enum.IsDefined(typeof(EasyTouch.SwipeDirection), direction))
        {
            Player.Print("unknown swipe direction: " + dirName);
            return;
        }
        // "swipe DIR PATH to PATH2": the finger lands on PATH and ends over PATH2.
        int to = path.IndexOf(" to ");
        // to + 4 skips the four characters of " to ".
        string overPath = to < 0 ? "" : path.Substring(to + 4).Trim();
        path = to < 0 ? path : path.Substring(0, to).Trim();
        GameObject target = null;
        GameObject over = null;
        // The short-circuit lets each path be empty, leaving that object null, or resolve through
        // Target. If either named path is missing, no swipe is sent, but the frame below still
        // runs.
        if ((path.Length == 0 || (target = Target(path)) != null) && (overPath.Length == 0 || (over = Target(overPath)) != null))
            Guard(() => EasyTouch.Swipe(direction, target, over));
        Player.Frame();
    }

    /// <summary>
    /// Records and prints an exception from one input instead of letting it end the command loop.
    /// Listeners invoked through reflection wrap the real exception in TargetInvocationException,
    /// so the inner exception is kept.
    /// </summary>
    static void Guard(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            Player.Errors.Add(ex);
            Player.Print("Exception: " + ex);
        }
    }

    /// <summary>
    /// Prepends each ancestor's name; e.g. Hint under Bottom under HUD gives "HUD/Bottom/Hint".
    /// </summary>
    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent)
            path = t.gameObject.name + "/" + path;
        return path;
    }

    /// <summary>
    /// Stops at an inactive object, so nothing under a hidden parent is listed. The path grows as
    /// the walk descends and matches what PathOf would build.
    /// </summary>
    static void Walk(GameObject go, string path, List<string> screens, List<string> items)
    {
        if (!go.activeInHierarchy)
            return;
        // Any active object with a Canvas counts as a screen, not only roots.
        if (go.GetComponent<Canvas>() != null)
            screens.Add(go.name);
        Text label = go.GetComponent<Text>();
        // E.g. a line reads: text HUD/Bottom/HintCount: "3".
        if (label != null && label.enabled)
            items.Add("text " + path + ": \"" + label.text + "\"");
        Button button = go.GetComponent<Button>();
        if (button != null && button.enabled)
            items.Add("button " + path);
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
            items.Add("toggle " + path + ": " + (toggle.isOn ? "on" : "off"));
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying)
            items.Add("audio " + path + ": " + (audio.clip != null ? audio.clip.name : "(no clip)"));
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            Walk(child, path + "/" + child.name, screens, items);
        }
    }

    /// <summary>
    /// Draws the maze only while the board has rows. When ObjectController has at least four
    /// canvases, it also requires canvas 3, the Game screen in GameScenes, to be active itself. The
    /// last row index is printed at the top and row 0 at the bottom, with each cell four characters
    /// wide.
    /// </summary>
    static void DrawBoard(StringBuilder text)
    {
        TileManager board = TileManager.Instance;
        if (board == null || board.m_tiles == null || board.m_tiles.Count == 0)
            return;
        ObjectController screens = ObjectController.Instance;
        if (screens != null && screens.m_canvas.Length >= 4 && !screens.m_canvas[3].activeSelf)
            return;
        List<List<Tile>> tiles = board.m_tiles;
        Tile mouseTile = null;
        // The mouse sits on the Tile that Start is parented to, and only while Start is active.
        if (board.m_start != null && board.m_start.gameObject.activeInHierarchy && board.m_start.parent != null)
            mouseTile = board.m_start.parent.GetComponent<Tile>();
        for (int y = tiles.Count - 1; y >= 0; y--)
        {
            // Before each row comes the wall line above it: this row's Up side (2) merged with the
            // next row's Down side (3).
            text.Append(WallLine(tiles, y, 2, y + 1, 3));
            StringBuilder cells = new StringBuilder();
            for (int x = 0; x < tiles[y].Count; x++)
            {
                Tile tile = tiles[y][x];
                // A left border shows if this tile's Left wall (0) or its left neighbour's Right
                // wall (1) is set. At x = 0 the neighbour index is -1, which HasWall reads as no
                // wall. E.g. "| S " is a walled Start cell.
                cells.Append(HasWall(tiles, x, y, 0) || HasWall(tiles, x - 1, y, 1) ? "| " : "  ");
                if (tile != null && tile == mouseTile)
                    cells.Append('@');
                else if (tile != null && tile.m_tileType == TileType.Start)
                    cells.Append('S');
                else if (tile != null && tile.m_tileType == TileType.End)
                    cells.Append('E');
                else
                    cells.Append(' ');
                cells.Append(' ');
            }
            // The row closes with the last tile's Right wall.
            cells.Append(HasWall(tiles, tiles[y].Count - 1, y, 1) ? "|" : " ");
            text.Append(cells + "\n");
        }
        // Bottom border: row 0's Down side, with otherY -1 outside the board and so adding
        // nothing.
        text.Append(WallLine(tiles, 0, 3, -1, 2));

        // Arrows are listed in Left, Right, Up, Down order for whichever of the mouse's arrow
        // objects are active.
        Mouse mouse = board.m_start != null ? board.m_start.GetComponent<Mouse>() : null;
        if (mouse != null)
        {
            List<string> arrows = new List<string>();
            if (mouse.m_left != null && mouse.m_left.activeInHierarchy)
                arrows.Add("Left");
            if (mouse.m_right != null && mouse.m_right.activeInHierarchy)
                arrows.Add("Right");
            if (mouse.m_top != null && mouse.m_top.activeInHierarchy)
                arrows.Add("Up");
            if (mouse.m_bottom != null && mouse.m_bottom.activeInHierarchy)
                arrows.Add("Down");
            text.Append("arrows: " + string.Join(" ", arrows) + "\n");
        }
        GameManager game = GameManager.Instance;
        if (game != null)
        {
            text.Append("trail: " + game.m_lineRenderer.positionCount + " points\n");
            if (game.m_lineRenderer2 != null && game.m_lineRenderer2.gameObject.activeInHierarchy)
                text.Append("trail2: " + game.m_lineRenderer2.positionCount + " points\n");
        }
    }

    // The wall line above row y (side 2, Up) or below it (side 3, Down), merged with the neighbouring row.
    static string WallLine(List<List<Tile>> tiles, int y, int side, int otherY, int otherSide)
    {
        // The width follows row y's tile count. Each cell adds "+---" for a wall or "+   " for
        // none, and the line closes with "+"; e.g. two tiles with only the first walled give
        // "+---+   +".
        StringBuilder line = new StringBuilder();
        for (int x = 0; x < tiles[y].Count; x++)
            line.Append(HasWall(tiles, x, y, side) || HasWall(tiles, x, otherY, otherSide) ? "+---" : "+   ");
        return line + "+\n";
    }

    /// <summary>
    /// Out-of-range coordinates and null tiles count as no wall, so callers can probe neighbours
    /// past the edges. x is checked against row y's own length.
    /// </summary>
    static bool HasWall(List<List<Tile>> tiles, int x, int y, int side)
    {
        if (y < 0 || y >= tiles.Count || x < 0 || x >= tiles[y].Count || tiles[y][x] == null)
            return false;
        return tiles[y][x].m_isWall[side];
    }
}
