/*
 * Carves a random maze into TileManager's grid with an iterative depth-first search that starts at
 * the tile in row 0, column 0. A stack holds the path walked so far: each step clears the wall
 * between the current tile and a random unvisited neighbour, and dead ends pop back along the
 * stack. Afterwards TileManager places the start and end points and draws its hint, and every
 * tile's walls are redrawn from m_isWall.
 */
using UnityEngine;
using System.Collections;
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;

public class MazeGenerator : MonoBehaviour
{
    #region Variable
    static MazeGenerator m_instance;
    public static MazeGenerator Instance { get { return m_instance; } }

    List<List<Tile>> m_tiles;
    public Tile m_currentTile;

    #region Player Direction
    List<EasyTouch.SwipeDirection> m_dirList = new List<EasyTouch.SwipeDirection>
    {
        EasyTouch.SwipeDirection.Left,
        EasyTouch.SwipeDirection.Right,
        EasyTouch.SwipeDirection.Up,
        EasyTouch.SwipeDirection.Down
    };

	/// <summary>
	/// Grid offsets in the order of m_dirList; an entry's index is also the wall index passed to
	/// Tile.SetWall.
	/// </summary>
	List<Vector2> m_dirPos = new List<Vector2>
    {
        new Vector2(-1, 0), // Left
        new Vector2(1, 0), // Right
        new Vector2(0, 1), // Up
        new Vector2(0, -1), // Down
    };

    /// <summary>
    /// For each direction index, the index of the opposite direction, so the neighbour's facing
    /// wall can be opened.
    /// </summary>
    List<int> m_reversDirIndex = new List<int>
    {
        1, // Reverse of Left
        0, // Reverse of Right
        3, // Reverse of Up
        2, // Reverse of Down
    };
    #endregion

    Stack<Tile> m_pathTiles = new Stack<Tile>();
    #endregion

    #region Unity LifeCycle
    public virtual void Awake()
    {
        if (m_instance == null)
        {
            m_instance = this;
        }
    }
    #endregion

    #region Function
    public void MakeMaze()
    {
        m_tiles = TileManager.Instance.m_tiles;

        // Tiles are indexed [row][column], i.e. [y][x], as in GetValidTiles.
        m_currentTile = m_tiles[0][0];

        m_pathTiles.Push(m_currentTile);

        for (int i = 0; i < m_tiles.Count; i++)
        {
            for (int j = 0; j < m_tiles[i].Count; j++)
            {
                m_tiles[i][j].SetOriginColor();
            }
        }

        Generate();

        TileManager.Instance.SetStartEndPoint();
        TileManager.Instance.DrawHint();

        for (int i = 0; i < m_tiles.Count; i++)
        {
            for (int j = 0; j < m_tiles[i].Count; j++)
            {
                for (int w = 0; w < m_tiles[i][j].m_isWall.Count; w++)
                {
                    m_tiles[i][j].SetWall(w, m_tiles[i][j].m_isWall[w], false);
                }
            }
        }
    }

    public void FindLoadPath()
    {
        m_tiles = TileManager.Instance.m_tiles;
        TileManager.Instance.DrawHint();
    }
    #endregion

    #region Maze Generate DFS
    void Generate()
    {
        while (m_pathTiles.Count > 0)
        {
            m_currentTile.m_isChecked = true;

            List<Tile> validTiles = GetValidTiles(m_currentTile);

            if (validTiles.Count > 0)
            {
                int index = Random.Range(0, validTiles.Count);

                // Example: current at (2,3), chosen neighbour at (3,3): offset (1,0) is index 1,
                // so wall 1 here and wall m_reversDirIndex[1] = 0 on the neighbour are cleared.
                Vector2 directionPos = validTiles[index].m_pos - m_currentTile.m_pos;

                int dirIndex = m_dirPos.FindIndex(x => x == directionPos);

                m_currentTile.SetWall(dirIndex, false, true);

                validTiles[index].SetWall(m_reversDirIndex[dirIndex], false, true);

                m_currentTile = validTiles[index];

                m_pathTiles.Push(m_currentTile);
            }
            else
            {
                // Dead end: the first pop returns the current tile itself, and the next pass,
                // still finding nothing, pops the previous one, so the walk backtracks until the
                // stack empties.
                m_currentTile = m_pathTiles.Pop();
            }
        }
    }

    List<Tile> GetValidTiles(Tile tile)
    {
        List<Tile> validTiles = new List<Tile>();

        for (int i = 0; i < m_dirPos.Count; i++)
        {
            Vector2 pos = new Vector2(tile.m_pos.x + m_dirPos[i].x, tile.m_pos.y + m_dirPos[i].y);

            // A neighbour qualifies only if it is on the grid, not yet visited, and still has at
            // least three walls.
            if (IsInside(pos) && !m_tiles[(int)pos.y][(int)pos.x].m_isChecked && HasThreeWallsIntact(m_tiles[(int)pos.y][(int)pos.x]))
            {
                validTiles.Add(m_tiles[(int)pos.y][(int)pos.x]);
            }
        }

        return validTiles;
    }

    bool HasThreeWallsIntact(Tile tile)
    {
        int wallCount = 0;

        for (int i = 0; i < tile.m_isWall.Count; i++)
        {
            if (tile.m_isWall[i])
            {
                wallCount++;
            }
        }

        return wallCount >= 3;
    }

    bool IsInside(Vector2 pos)
    {
        // The row is checked first, so m_tiles[(int)pos.y] is only read for a row in range.
        return pos.y >= 0 && pos.y < m_tiles.Count && pos.x >= 0 && pos.x < m_tiles[(int)pos.y].Count;
    }
}
#endregion
