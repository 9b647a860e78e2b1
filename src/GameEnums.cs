/// <summary>
/// A tile's role in a map; the value is the tile type stored in map files and CanvasMain.SelectTile's int.
/// </summary>
public enum TileType
{
    None = 0,
    Start = 1,
    End = 2,
}

/// <summary>
/// The chapter pages' modes; the value indexes ObjectController.m_modeObjects.
/// </summary>
public enum GameMode
{
    Normal = 0,
    DarkMode = 1,
    Time = 2,
}

/// <summary>
/// Screen indexes handed to the switcher: Play enters the game canvas 3 through OnSwitch(2), Ready leaves
/// it through OnReSwitch(3).
/// </summary>
public enum GameState
{
    Play = 2,
    Ready = 3,
}
