/*
 * Runs the screen transitions of the UI, where each screen is an entry of
 * ObjectController.m_canvas: OnSwitch moves from canvas index to index + 1 and OnReSwitch from
 * index to index - 1. Both play the "Switch" animation with a random face sprite. After
 * m_switchTime seconds a DOTween sequence activates the target canvas, shows the mode object only
 * for canvas 2 and the main canvas only for canvases 2 and 3, and hides the current one. The
 * animation's end callback clears m_isSwitching and picks background music, so new switches are
 * ignored until then. While IsFirstTime is set, switching from the menu opens level 1 of chapter 0
 * in normal mode directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class Switch : MonoBehaviour {    
    public AnimatorCallback m_animator;
    public Image m_rookieFace;

    /// <summary>
    /// Set while a transition runs and cleared when the animation ends; both entry points return at
    /// once while it is set.
    /// </summary>
    [HideInInspector]
    public bool m_isSwitching;
	/// <summary>
	/// Delay in seconds before the canvases are swapped, counted from the start of the transition.
	/// </summary>
	public float m_switchTime = 1.0f;

    //0 : menu
    //1 : chapter
    //2 : level
    public void OnSwitch(int index)
    {
        OnSwitch(index, null);
    }

	public void OnSwitch(int index, Action done)
	{
        if (m_isSwitching)
        {
            return;
        }

        SoundManager.Instance.PlayFx2("Switch1");

        m_isSwitching = true;
        // An empty face array leaves the previous face sprite in place.
        if (ObjectController.Instance.m_rookieFaces.Length > 0)
        {
            int faceIndex = UnityEngine.Random.Range(0, ObjectController.Instance.m_rookieFaces.Length);
            m_rookieFace.sprite = ObjectController.Instance.m_rookieFaces[faceIndex];
        }
        // While IsFirstTime is set, only index 0 does anything beyond the animation, and done is
        // never invoked on this path.
        if (DGSingleton<GameData>.Instance.IsFirstTime)
        {
            if (index == 0)
            {
                Static.s_gameMode = GameMode.Normal;
                Static.s_selectedChapter = 0;
                Static.s_selectdLevel = 1;
                // Maps are named by chapter * 100 + level - 1 padded to five digits, so chapter 0
                // level 1 loads Maps/N_00000 and chapter 2 level 5 would load N_00204.
                var mapIndex = Static.s_selectedChapter * 100 + Static.s_selectdLevel - 1;
                var mapAsset = Resources.Load<TextAsset>(string.Format("Maps/N_{0:00000}", mapIndex));
                if (mapAsset != null)
                {
                    string mapData = mapAsset.text;
                    // A missing or empty map skips the level setup, but the animation and music
                    // still run.
                    if (mapData != null && !mapData.Equals(string.Empty))
                    {
                        if (ObjectController.Instance != null)
                        {
                            ObjectController.Instance.m_btnBackToLevel.SetActive(true);
                            ObjectController.Instance.m_btnBackToChapter.SetActive(false);
                            Sequence levelSequence = DOTween.Sequence();
                            levelSequence.AppendInterval(m_switchTime)
                            .AppendCallback(() =>
                                {
                                    SoundManager.Instance.PlayFx2("Switch2");
                                    if (ObjectController.Instance.m_canvas != null && ObjectController.Instance.m_canvas.Length > 0)
                                    {
                                        // Opens canvas 3 directly from canvas 0, without passing
                                        // through canvases 1 and 2.
                                        if (ObjectController.Instance.m_canvas.Length > 3)
                                            ObjectController.Instance.m_canvas[3].SetActive(true);
                                        ObjectController.Instance.m_canvas[0].SetActive(false);
                                    }
                                    if (ObjectController.Instance != null && ObjectController.Instance.m_canvasMain != null)
                                    {
                                        ObjectController.Instance.m_canvasMain.SetActive(true);
                                    }
                                    ObjectController.Instance.m_mainTextLevelBg.SetActive(true);
                                    ObjectController.Instance.m_textLevel.text = string.Format("Lv.{0}", Static.s_selectdLevel);

                                    // The map text read before the delay is parsed only when this
                                    // callback runs.
                                    TileManager.Instance.LoadGameMap(new JSONObject(mapData));                                
                                });
                        }
                    }
                }
                // The animation callback below captures the variable index, so it sees 2 and, with
                // at least four canvases, treats canvas 3 as the target and plays the mode music.
                index = 2;
            }

        }
        else
        {
            Sequence switchSequence = DOTween.Sequence();
            switchSequence.AppendInterval(m_switchTime)
	        .AppendCallback(() =>
	            {
                    SoundManager.Instance.PlayFx2("Switch2");
	                if (ObjectController.Instance.m_canvas != null && ObjectController.Instance.m_canvas.Length > 0)
	                {
                        // Without a canvas at index + 1 the current canvas is still hidden,
                        // leaving none of the list shown.
                        if(ObjectController.Instance.m_canvas.Length > index + 1)
                        {
                            ObjectController.Instance.m_canvas[index + 1].SetActive(true);
                            if(index + 1 == 2)
                            {
                                // Indexes m_modeObjects by the enum value of the current game
                                // mode.
                                ObjectController.Instance.m_modeObjects[(int)Static.s_gameMode].SetActive(true);
                            }
                            else
                            {
                                ObjectController.Instance.m_modeObjects[(int)Static.s_gameMode].SetActive(false);
                            }
                            if(index + 1 == 2 || index + 1 == 3)
                            {
                                if (ObjectController.Instance != null && ObjectController.Instance.m_canvasMain != null)
                                {
                                    ObjectController.Instance.m_canvasMain.SetActive(true);
                                }
                            }
                            else
                            {
                                if (ObjectController.Instance != null && ObjectController.Instance.m_canvasMain != null)
                                {
                                    ObjectController.Instance.m_canvasMain.SetActive(false);
                                }
                            }
                        }
                        ObjectController.Instance.m_canvas[index].SetActive(false);
	                }                    
	                if (done != null) done();
	            });            
        }
		// Music fades out only when leaving canvas 2 for canvas 3; the end callback fades it back
		// in.
		if (index == 2) {
			SoundManager.Instance.FadeOutBg ();
		}


		m_animator.gameObject.SetActive (true);
		m_animator.Play("Switch", () => {
			m_animator.gameObject.SetActive (false);
            m_isSwitching = false;
            // Target canvas 3 gets the music of the current mode and any other target gets the
            // main track; PlayBg keeps an already playing track going.
            if(ObjectController.Instance.m_canvas.Length > index + 1)
            {
                if (index + 1 == 3)
                {
                    if (Static.s_gameMode == GameMode.Normal)
                    {
                        SoundManager.Instance.PlayBg("NormalBg");
                    }
                    else if (Static.s_gameMode == GameMode.DarkMode)
                    {
                        SoundManager.Instance.PlayBg("DarkBg");
                    }
                    else if (Static.s_gameMode == GameMode.Time)
                    {
                        SoundManager.Instance.PlayBg("TimeBg");
                    }
                    SoundManager.Instance.FadeInBg();
                }
                else
                {
                    SoundManager.Instance.PlayBg("MainBg");
                    SoundManager.Instance.FadeInBg();
                }
            }
		});
    }

    public void OnReSwitch(int index)
    {
        OnReSwitch(index, null);
    }

    public void OnReSwitch(int index, Action done)
    {
        if (m_isSwitching)
        {
            return;
        }

        SoundManager.Instance.PlayFx2("Switch1");

        m_isSwitching = true;
        // Leaving canvas 3 fades the music out; the end callback fades it back in on the main
        // track.
        if(index == 3)
        {
            SoundManager.Instance.FadeOutBg();
        }

        if (ObjectController.Instance.m_rookieFaces.Length > 0)
        {
            int faceIndex = UnityEngine.Random.Range(0, ObjectController.Instance.m_rookieFaces.Length);
            m_rookieFace.sprite = ObjectController.Instance.m_rookieFaces[faceIndex];
        }
        m_animator.gameObject.SetActive(true);
        m_animator.Play("Switch", () =>
        {
            m_animator.gameObject.SetActive(false);
            m_isSwitching = false;

            // Music is chosen only when a canvas exists before index; a target of canvas 3 plays
            // the mode music.
            if (0 <= index - 1)
            {
                if (index - 1 == 3)
                {
                    if (Static.s_gameMode == GameMode.Normal)
                    {
                        SoundManager.Instance.PlayBg("NormalBg");
                    }
                    else if (Static.s_gameMode == GameMode.DarkMode)
                    {
                        SoundManager.Instance.PlayBg("DarkBg");
                    }
                    else if (Static.s_gameMode == GameMode.Time)
                    {
                        SoundManager.Instance.PlayBg("TimeBg");
                    }
                    SoundManager.Instance.FadeInBg();
                }
                else
                {
                    SoundManager.Instance.PlayBg("MainBg");
                    SoundManager.Instance.FadeInBg();
                }
            }
        });

        // Here the animation starts before the canvas swap is scheduled; the two then run side by
        // side.
        Sequence switchSequence = DOTween.Sequence();
        switchSequence.AppendInterval(m_switchTime)
        .AppendCallback(() =>
        {
            SoundManager.Instance.PlayFx2("Switch2");
            if (ObjectController.Instance.m_canvas != null && ObjectController.Instance.m_canvas.Length > 0)
            {
                // For index 0 nothing is activated and canvas 0 is still hidden.
                if (0 <= index - 1)
                {
                    ObjectController.Instance.m_canvas[index - 1].SetActive(true);
                    if (index - 1 == 2)
                    {
                        ObjectController.Instance.m_modeObjects[(int)Static.s_gameMode].SetActive(true);
                    }
                    else
                    {
                        ObjectController.Instance.m_modeObjects[(int)Static.s_gameMode].SetActive(false);
                    }
                    if (index - 1 == 2 || index - 1 == 3)
                    {
                        if (ObjectController.Instance != null && ObjectController.Instance.m_canvasMain != null)
                        {
                            ObjectController.Instance.m_canvasMain.SetActive(true);
                        }
                    }
                    else
                    {
                        if (ObjectController.Instance != null && ObjectController.Instance.m_canvasMain != null)
                        {
                            ObjectController.Instance.m_canvasMain.SetActive(false);
                        }
                    }
                }
                ObjectController.Instance.m_canvas[index].SetActive(false);
            }
            // done runs after the canvases are swapped, not when the animation ends.
            if (done != null) done();
        });
    }
}
