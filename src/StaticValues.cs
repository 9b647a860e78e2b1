/*
 * Holds global game state as static fields and saves part of it. SaveUserData writes the bonus
 * time, per-mode last levels, last-chapter unlocks, hint count and shown-ads count as
 * Base64-encoded JSON under one PlayerPrefs key. LoadUserData reads it back. ThemeSetting is the
 * serialized set of sprites, colors and texture that one theme supplies to
 * ObjectController.SetTheme. NowTime and ShuffleList are small helpers.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ThemeSetting {
	public Sprite m_hillT;
	public Sprite m_hillB;
	public Sprite m_fenceT;
	public Sprite m_fenceB;
	public Sprite m_guardT;
	public Sprite m_guardB;
	/// <summary>
	/// In SetTheme, m_guardLT feeds the single top guard image and m_guardLS feeds both side guard
	/// images.
	/// </summary>
	public Sprite m_guardLT;
	public Sprite m_guardLS;

	public Sprite m_house;
	public Sprite m_endHouse;
	public Sprite m_bannerBoarder;
	public Sprite m_locker;

	public Color m_underColor;
	public Color m_cameraColor;

	public Texture m_lineTexture;
}

public class Static {

	public static float screenRate = 1f;

	public static TileType s_selectedTile = TileType.None;
    public static GameMode s_gameMode = GameMode.Normal;

    public static int s_selectedChapter = 0;
	/// <summary>
	/// Set from the clicked cell's 1-based number when its map loads.
	/// </summary>
	public static int s_selectdLevel = 0;

	public static bool s_isTitle = true;

	/// <summary>
	/// Five slots per mode; loading fills them in order from the saved arrays.
	/// </summary>
	public static int[] s_mode1LastLevel = new int[5];
	public static int[] s_mode2LastLevel = new int[5];
	public static int[] s_mode3LastLevel = new int[5];
	/// <summary>
	/// Seconds on the NowTime scale, kept as a string; the default "0" makes the bonus already due.
	/// </summary>
	public static string s_dailyBonusTime = "0";
	public static int s_hintCount = 0;
	public static int s_shownAdsCount = 0;
	public static bool s_isOpenMode1LastChapter = false;
	public static bool s_isOpenMode2LastChapter = false;
	public static bool s_isOpenMode3LastChapter = false;


	public static void SaveUserData() {
		JSONObject userData = new JSONObject();
		userData.AddField("DailyBonusTime", s_dailyBonusTime);

		JSONObject mode1LastLevel = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < s_mode1LastLevel.Length; i ++) {
			mode1LastLevel.Add(s_mode1LastLevel[i]);
		}
		userData.AddField("Mode1LastLevel", mode1LastLevel);

		JSONObject mode2LastLevel = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < s_mode2LastLevel.Length; i ++) {
			mode2LastLevel.Add(s_mode2LastLevel[i]);
		}
		userData.AddField("Mode2LastLevel", mode2LastLevel);

		JSONObject mode3LastLevel = new JSONObject(JSONObject.Type.ARRAY);
		for (int i = 0; i < s_mode3LastLevel.Length; i ++) {
			mode3LastLevel.Add(s_mode3LastLevel[i]);
		}
		userData.AddField("Mode3LastLevel", mode3LastLevel);

		userData.AddField("IsOpenMode1LastChapter", s_isOpenMode1LastChapter);
		userData.AddField("IsOpenMode2LastChapter", s_isOpenMode2LastChapter);
		userData.AddField("IsOpenMode3LastChapter", s_isOpenMode3LastChapter);

		userData.AddField("HintCount", s_hintCount);
		userData.AddField("ShownAdsCount", s_shownAdsCount);
		
		// Print(false) gives the JSON text, which is stored Base64-encoded under the UserData key.
		// Each save rewrites the whole record.
		string userDataString = DGMisc.EncodeBase64(userData.Print(false));

		PlayerPrefs.SetString("UserData", userDataString);
	}

	public static void LoadUserData() {
		string userDataString = PlayerPrefs.GetString("UserData", string.Empty);

		// With no saved record, every static value keeps its default.
		if (userDataString.CompareTo(string.Empty) != 0) {
			userDataString = DGMisc.DecodeBase64(userDataString);
			JSONObject userData = new JSONObject(userDataString);

			// Most fields are read only when present and not JSON null, so a record missing a
			// field keeps the default. For example, a record without ShownAdsCount leaves it at 0.
			if  (userData["DailyBonusTime"] != null && !userData["DailyBonusTime"].IsNull) {
				s_dailyBonusTime = userData["DailyBonusTime"].str;
			}

			if (userData["Mode1LastLevel"] != null && !userData["Mode1LastLevel"].IsNull) {
				for (int i = 0; i < userData["Mode1LastLevel"].Count; i++) {
					s_mode1LastLevel[i] = (int)userData["Mode1LastLevel"][i].n;
				}
			}

			if (userData["Mode2LastLevel"] != null && !userData["Mode2LastLevel"].IsNull) {
				for (int i = 0; i < userData["Mode2LastLevel"].Count; i++) {
					s_mode2LastLevel[i] = (int)userData["Mode2LastLevel"][i].n;
				}
			}

			if (userData["Mode3LastLevel"] != null && !userData["Mode3LastLevel"].IsNull) {
				for (int i = 0; i < userData["Mode3LastLevel"].Count; i++) {
					s_mode3LastLevel[i] = (int)userData["Mode3LastLevel"][i].n;
				}
			}

			if (userData["IsOpenMode1LastChapter"] != null && !userData["IsOpenMode1LastChapter"].IsNull) {
				s_isOpenMode1LastChapter = userData["IsOpenMode1LastChapter"].b;
			}

			if (userData["IsOpenMode2LastChapter"] != null && !userData["IsOpenMode2LastChapter"].IsNull) {
				s_isOpenMode2LastChapter = userData["IsOpenMode2LastChapter"].b;
			}

			if (userData["IsOpenMode3LastChapter"] != null && !userData["IsOpenMode3LastChapter"].IsNull) {
				s_isOpenMode3LastChapter = userData["IsOpenMode3LastChapter"].b;
			}

			s_hintCount = (int)userData["HintCount"].n;

			if (userData["ShownAdsCount"] != null && !userData["ShownAdsCount"].IsNull) {
				s_shownAdsCount = (int)userData["ShownAdsCount"].n;
			}
		}
	}

	/// <summary>
	/// Whole seconds since a fixed UTC start point, truncated by the cast; the stored bonus time is
	/// compared on this scale.
	/// </summary>
	public static long NowTime() {

		System.DateTime epochStart = new System.DateTime(2015, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		return (long) (System.DateTime.UtcNow - epochStart).TotalSeconds;
	}

	/// <summary>
	/// Each pass draws a random remaining element until the input is empty. The input list ends up
	/// emptied, and the result holds the same elements in random order. An empty input returns an
	/// empty list.
	/// </summary>
	public static List<E> ShuffleList<E>(List<E> inputList)
    {
        List<E> randomList = new List<E>();

        int randomIndex = 0;
        while (inputList.Count > 0)
        {
            randomIndex = Random.Range(0, inputList.Count); //Choose a random object in the list
            randomList.Add(inputList[randomIndex]); //add it to the new, random list
            inputList.RemoveAt(randomIndex); //remove to avoid duplicates
        }
        return randomList; //return the new random list
    }
}
