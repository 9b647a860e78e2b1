/*
 * Popup that opens a web address, skipping empty ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupIxrera : PopupClose {

	public void OpenUrl (string url) {
	
		if (url.CompareTo(string.Empty) != 0)
		{
			Application.OpenURL (url);
		}
	}
}
