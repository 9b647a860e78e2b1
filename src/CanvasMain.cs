/*
 * Drives the map editor's main panel: the previous and next buttons step the board size kept by
 * TileManager, and each change reloads the stored map count from the server. SaveMap uploads the
 * current board, LoadMapCount asks how many maps exist for the current size, and SaveFile
 * downloads every map, sorts each size's list into N, T and D groups by fixed tables and writes
 * them as text files under Resources/Maps. Each request wraps its JSON in Base64 inside a map_info
 * form field, shows m_panelLoading and hides it in the response callback whether or not the
 * request succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;

public class CanvasMain : MonoBehaviour
{
    #region Variable
    static CanvasMain _instance;
    public static CanvasMain Instance { get { return _instance; } }

    public Button m_btnNext;
    public Button m_btnPrev;
    public Button m_btnSave;
    public Button m_btnLoad;

    public Text m_textBoardSize;
    public Text m_textMapCount;
    public GameObject m_panelLoading;

    int m_boardSize = 5;
    #endregion

    #region Unity LifeCycle
    public virtual void Awake()
    {
        // Only the first CanvasMain sets Instance; later ones leave it unchanged.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void Start()
    {
        m_btnPrev.onClick.AddListener(() =>
        {
            m_panelLoading.SetActive(true);
            // TileManager returns the new size; the label changes only for a positive value, but
            // the count is reloaded either way.
            m_boardSize = TileManager.Instance.PrevBoardSize();
            if (m_boardSize > 0)
                m_textBoardSize.text = string.Format("Horizontal {0}", m_boardSize);
            m_panelLoading.SetActive(false);
            LoadMapCount();
        });

        m_btnNext.onClick.AddListener(() =>
        {
            m_panelLoading.SetActive(true);
            m_boardSize = TileManager.Instance.NextBoardSize();
            if (m_boardSize > 0)
                m_textBoardSize.text = string.Format("Horizontal {0}", m_boardSize);
            m_panelLoading.SetActive(false);
            LoadMapCount();
        });

        LoadMapCount();
    }
    #endregion
    #region Function
    public void SelectTile(int type)
    {
        // The int from the UI button is cast straight to TileType and stored in the shared
        // Static.s_selectedTile.
        Static.s_selectedTile = (TileType)type;
    }

    public void SaveMap()
    {
        WWWForm form = new WWWForm();

        JSONObject saveJson = new JSONObject(JSONObject.Type.OBJECT);
        // The map is keyed by the board size as text, e.g. a size of 7 gives map_name "7".
        saveJson.AddField("map_name", TileManager.Instance.m_boardSize.ToString());

        var mapData = TileManager.Instance.SaveMap();
        Debug.Log(mapData.Print(false));
        // The map JSON is compacted, zipped, then Base64-encoded; the whole request object is
        // Base64-encoded again below.
        saveJson.AddField("map_data", DGMisc.EncodeBase64(Zipper.ZipString(mapData.Print(false))));

        string data = DGMisc.EncodeBase64(saveJson.Print(false));
        form.AddField("map_info", data);

        m_panelLoading.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST("http://maps.example/Maze/save_maze_map",
            form, (response) =>
            {
                if (response != null && response.error == null)
                {
                    JSONObject restJson = new JSONObject(response.text);

                    if (restJson["result_packet"] != null && restJson["result_packet"].IsNull == false)
                    {
                        var statsJson = restJson["result_packet"];

                        // Status 0 in result_packet counts as success; any other status, an error
                        // or a null response leaves the count label unchanged.
                        int status = (int)statsJson["status"].n;

                        if (status == 0)
                        {
                            if (restJson["map_count"] != null && restJson["map_count"].IsNull == false)
                            {
                                // map_count arrives as a string and is shown with three digits,
                                // e.g. "7" becomes "007".
                                m_textMapCount.text = string.Format("{0:000}", int.Parse(restJson["map_count"].str));
                            }
                        }
                    }
                }

                m_panelLoading.SetActive(false);
            });
    }

    public void LoadMapCount()
    {
        WWWForm form = new WWWForm();

        JSONObject loadInfo = new JSONObject(JSONObject.Type.OBJECT);
        // Here map_name is the size as a number, while SaveMap sends it as a string.
        loadInfo.AddField("map_name", TileManager.Instance.m_boardSize);

        string data = DGMisc.EncodeBase64(loadInfo.Print(false));
        form.AddField("map_info", data);

        m_panelLoading.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST("http://maps.example/Maze/load_maze_map_count",
            form, (response) =>
            {
                if (response != null && response.error == null)
                {
                    JSONObject restJson = new JSONObject(response.text);

                    if (restJson["result_packet"] != null && restJson["result_packet"].IsNull == false)
                    {
                        var statsJson = restJson["result_packet"];

                        int status = (int)statsJson["status"].n;

                        if (status == 0)
                        {
                            if (restJson["map_count"] != null && restJson["map_count"].IsNull == false)
                            {
                                m_textMapCount.text = string.Format("{0:000}", int.Parse(restJson["map_count"].str));
                            }
                        }
                    }
                }

                m_panelLoading.SetActive(false);
            });
    }

    public void SaveFile()
    {
        List<List<string>> load_maps = new List<List<string>>();
        List<List<int>> mapCounts = new List<List<int>>();

        int maxBoardSize = TileManager.Instance.m_maxBoardSize;

        // Three 30-entry tables giving, per board-size slot, how many maps go to the N, D and T
        // groups.
        List<int> mapCountN = new List<int> { 0, 0, 0, 0, 3, 3, 3, 7, 9, 10, 10, 15, 15, 15, 20, 20, 20, 20, 25, 25, 25, 25, 25, 25, 30, 30, 30, 30, 30, 30 };

        List<int> mapCountD = new List<int> { 0, 0, 0, 0, 4, 4, 4, 6, 12, 20, 20, 30, 30, 30, 30, 30, 30, 50, 50, 50, 50, 50, 0, 0, 0, 0, 0, 0, 0, 0 };

        List<int> mapCountT = new List<int> { 0, 0, 0, 0, 3, 3, 3, 7, 9, 10, 10, 15, 15, 15, 20, 20, 20, 20, 25, 25, 25, 25, 25, 25, 30, 30, 30, 30, 30, 30 };

        for (int i = 0; i < maxBoardSize; i++)
        {
            List<string> map = new List<string>();
            load_maps.Add(map);
        }

        // mapCounts holds three rows of maxBoardSize zeros; the copies below write indices 0 to
        // 29, so m_maxBoardSize must be at least 30.
        for (int i = 0; i < 3; i++)
        {
            List<int> mCount = new List<int>();
            for (int j = 0; j < maxBoardSize; j++)
            {
                mCount.Add(0);
            }
            mapCounts.Add(mCount);
        }

        for (int i = 0; i < mapCountN.Count; i++)
        {
            mapCounts[0][i] = mapCountN[i];
        }

        for (int i = 0; i < mapCountT.Count; i++)
        {
            // Rows are cumulative limits: row 0 is N, row 1 is N+T, row 2 is N+T+D. Example at
            // index 8: N=9, T=9, D=12 gives 9, 18, 30.
            mapCounts[1][i] = mapCountT[i] + mapCountN[i];
        }

        for (int i = 0; i < mapCountD.Count; i++)
        {
            mapCounts[2][i] = mapCountD[i] + mapCountT[i] + mapCountN[i];
        }

        WWWForm form = new WWWForm();

        JSONObject loadInfo = new JSONObject(JSONObject.Type.OBJECT);
        loadInfo.AddField("map_name", string.Empty);

        string data = DGMisc.EncodeBase64(loadInfo.Print(false));
        form.AddField("map_info", data);

        CanvasMain.Instance.m_panelLoading.SetActive(true);

        DGSingleton<DGWWW>.Instance.POST("http://maps.example/Maze/load_maze_all_map",
            form, (response) =>
            {
                if (response != null && response.error == null)
                {
                    JSONObject restJson = new JSONObject(response.text);

                    if (restJson["result_packet"] != null && restJson["result_packet"].IsNull == false)
                    {
                        var statsJson = restJson["result_packet"];

                        int status = (int)statsJson["status"].n;

                        if (status == 0)
                        {
                            if (restJson["map_list"] != null && restJson["map_list"].IsNull == false && restJson["map_list"].IsArray == true)
                            {
                                for (int i = 0; i < restJson["map_list"].Count; i++)
                                {
                                    int index = 0;

                                    // map_name holds the board size; a failed parse leaves 0, and
                                    // subtracting one gives the list index, so size 8 lands in
                                    // load_maps[7].
                                    int.TryParse(restJson["map_list"][i]["map_name"].str, out index);

                                    index -= 1;

                                    // Only positive indices are kept, so unparsed names and a
                                    // map_name of 1 are skipped.
                                    if (index > 0)
                                    {
                                        // Reverses SaveMap's encoding: Base64-decoded, then
                                        // unzipped back to the map JSON text.
                                        string mapData = Zipper.UnzipString(DGMisc.DecodeBase64(restJson["map_list"][i]["map_data"].str));

                                        load_maps[index].Add(mapData);
                                    }
                                }

                                // One running counter per group, shared across all sizes, so file
                                // numbers continue from one size to the next.
                                int[] count = new int[3];

                                for (int i = 0; i < load_maps.Count; i++)
                                {
                                    for (int j = 0; j < load_maps[i].Count; j++)
                                    {
                                        // Position j in a size's list decides the group: with
                                        // limits 9, 18, 30 at index 8, maps 0 to 8 are N, 9 to 17
                                        // T, 18 to 29 D, and any from 30 on are not written.
                                        if (j < mapCounts[0][i])
                                        {
                                            WriteMapDataToFile(count[0], "N", load_maps[i][j]);
                                            count[0]++;
                                        }
                                        else if (j < mapCounts[1][i])
                                        {
                                            WriteMapDataToFile(count[1], "T", load_maps[i][j]);
                                            count[1]++;
                                        }
                                        else if (j < mapCounts[2][i])
                                        {
                                            WriteMapDataToFile(count[2], "D", load_maps[i][j]);
                                            count[2]++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                CanvasMain.Instance.m_panelLoading.SetActive(false);
            });
    }

    /// <summary>
    /// Writes to Resources/Maps under Application.dataPath with a five-digit name, e.g. index 12
    /// gives 00012.txt; File.WriteAllText replaces an existing file.
    /// </summary>
    void WriteMapDataToFile(int index, string data)
    {
        Debug.Log($"{Application.persistentDataPath}/{index.ToString("00000")}.txt");
        File.WriteAllText($"{Application.dataPath}/Resources/Maps/{index.ToString("00000")}.txt", data);
    }

    /// <summary>
    /// Same folder with the group prefix, e.g. ("T", 3) gives T_00003.txt.
    /// </summary>
    void WriteMapDataToFile(int index, string preFix, string data)
    {
        File.WriteAllText($"{Application.dataPath}/Resources/Maps/{preFix}_{index.ToString("00000")}.txt", data);
    }

    public void OnGoToHome()
    {
        // Returns to the scene named GameScene.
        SceneManager.LoadScene("GameScene");
    }
    #endregion
}
