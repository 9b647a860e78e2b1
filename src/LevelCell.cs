/*
 * Turns a level button into a map load. On click it builds a map index from the selected chapter
 * and this cell's number, and loads the text asset for the current game mode. If the asset has
 * data, it switches the tile manager to play state and hands it the parsed JSON.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;

public class LevelCell: MonoBehaviour {

	public int m_btnIndex;
	public bool m_isLock = true;

	public Image m_imageLock;
	public Image m_imageComplete;
	public Button m_btnLevel;
	public Button m_btnBanner;
	public Image m_boarderBanner;
	public Text m_textLevel;

	// Use this for initialization
	void Start () {
		m_btnLevel.onClick.AddListener(() => {
			// Button numbers are 1-based. Chapter 2, button 5 gives 2*100+5-1 = 204, which is
			// loaded with a five-digit zero-padded name such as N_00204.
			int mapIndex = Static.s_selectedChapter * 100 + m_btnIndex - 1;
			TextAsset mapAsset = null;

			if (Static.s_gameMode == GameMode.Normal) {
				mapAsset = Resources.Load<TextAsset>(string.Format("Maps/N_{0:00000}", mapIndex));
			}
			else if (Static.s_gameMode == GameMode.DarkMode) {
				mapAsset = Resources.Load<TextAsset>(string.Format("Maps/D_{0:00000}", mapIndex));
			}
			else if (Static.s_gameMode == GameMode.Time) {
				mapAsset = Resources.Load<TextAsset>(string.Format("Maps/T_{0:00000}", mapIndex));
			}

			if (mapAsset != null) {
				string mapData = mapAsset.text;
				if (mapData != null && mapData.CompareTo(string.Empty) != 0) {
					// Captured at click time, so the switch callback updates the level label only
					// when the controller existed then.
					bool isNotNullObject = false;
					if (ObjectController.Instance != null) {
						isNotNullObject = true;
						ObjectController.Instance.m_btnBackToLevel.SetActive(true);
						ObjectController.Instance.m_btnBackToChapter.SetActive(false);
					}
					TileManager.Instance.OnSwitch((int)GameState.Play, () => {
						if (isNotNullObject) {
							ObjectController.Instance.m_mainTextLevelBg.SetActive(true);
							ObjectController.Instance.m_textLevel.text = string.Format("Lv.{0}", m_btnIndex);
						}
						Static.s_selectdLevel = m_btnIndex;
						TileManager.Instance.LoadGameMap(new JSONObject(mapData));
					});
				}
			}
		});
	}

	public void PlaySound() {
		if (SoundManager.Instance != null) {
			SoundManager.Instance.PlayFx("Button");
		}
	}
}
