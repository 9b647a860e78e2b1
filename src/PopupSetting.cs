/*
 * Settings popup that loads each toggle from the saved GameData values in Start, then writes user
 * changes back, refreshes sound or game state and logs an analytics event for each change. Each
 * listener is added after the toggle's initial isOn is set, so loading fires none of them, and any
 * missing control is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSetting : PopupClose {

	public Toggle m_toggleSound;
	public Toggle m_toggleFx;
	public Toggle m_toggleJoyPad;
	public Toggle m_toggleFootPrint;
	public Toggle m_toggleLine;

	public Button m_buttonReplay;

	// Use this for initialization
	void Start () {

		if (m_toggleFx != null)
		{
			// The effect and sound toggles are inverted: a checked toggle means the setting is
			// off, so isOn is stored negated.
			m_toggleFx.isOn = !DGSingleton<GameData>.Instance.IsEffect;

			m_toggleFx.onValueChanged.AddListener ((bool isOn) => {

				DGSingleton<GameData>.Instance.IsEffect = !isOn;

                SoundManager.Instance.SetSoundSetting();

				if (ObjectController.Instance != null)
				{
					// The log label follows the stored value, so "Fx Off" is sent when the toggle
					// is checked.
					if (!DGSingleton<GameData>.Instance.IsEffect)
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "Fx Off");
					else
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "Fx On");
				}
			});
		}


		if (m_toggleSound != null)
		{
			m_toggleSound.isOn = !DGSingleton<GameData>.Instance.IsSound;

			m_toggleSound.onValueChanged.AddListener ((bool isOn) => {
				
				DGSingleton<GameData>.Instance.IsSound = !isOn;

                SoundManager.Instance.SetSoundSetting();

				if (ObjectController.Instance != null)
				{
					if (!DGSingleton<GameData>.Instance.IsSound)
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "Bg Off");
					else
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "Bg On");
				}
			});
		}

		if (m_toggleJoyPad != null)
		{
			// The joypad and footprint toggles map directly to their stored values.
			m_toggleJoyPad.isOn = DGSingleton<GameData>.Instance.IsJoyPad;

			m_toggleJoyPad.onValueChanged.AddListener ((bool isOn) => {
	
				DGSingleton<GameData>.Instance.IsJoyPad = isOn;

				if (GameManager.Instance != null)
				{
					GameManager.Instance.SetJoyPad();
				}

				if (ObjectController.Instance != null)
				{
					if (!DGSingleton<GameData>.Instance.IsJoyPad)
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "JoyPad Off");
					else
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "JoyPad On");
				}
			});
		}

		if (m_toggleFootPrint != null)
		{
			m_toggleFootPrint.isOn = DGSingleton<GameData>.Instance.IsFootPrint;

			m_toggleFootPrint.onValueChanged.AddListener ((bool isOn) => {

				// Only turning a toggle on acts: the footprint and line toggles show opposite
				// states of the one IsFootPrint value, and unchecking either changes nothing, so
				// the setting flips only when the other is checked.
				if (isOn)
				{
					DGSingleton<GameData>.Instance.IsFootPrint = true;

					if (GameManager.Instance != null)
					{
						GameManager.Instance.SetFootPrint();
					}

					if (ObjectController.Instance != null)
					{
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "FootPrint On");
					}
				}
			});
		}

		if (m_toggleLine != null)
		{
			m_toggleLine.isOn = !DGSingleton<GameData>.Instance.IsFootPrint;
			
			m_toggleLine.onValueChanged.AddListener ((bool isOn) => {
				
				if (isOn)
				{
					DGSingleton<GameData>.Instance.IsFootPrint = false;
					
					if (GameManager.Instance != null)
					{
						GameManager.Instance.SetFootPrint();
					}

					if (ObjectController.Instance != null)
					{
						ObjectController.Instance.LogEventGAv4ForButton("Setting", "LinePrint On");
					}
				}
			});
		}

		if (m_buttonReplay != null)
		{
			m_buttonReplay.onClick.AddListener (() => {

				if (GameManager.Instance != null)
				{
					// The replay count goes up, the game restarts and the popup's parent is
					// hidden, all only when a GameManager exists.
					int count = DGSingleton<GameData>.Instance.ReviewPlayCount;
					count++;
					DGSingleton<GameData>.Instance.ReviewPlayCount = count;

					GameManager.Instance.Replay();

					transform.parent.gameObject.SetActive(false);
				}
				
			});
		}
	}


}
