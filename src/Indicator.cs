/*
 * Shows or hides a busy overlay, and fades the screen through black around scene loads using
 * DOTween. Awake hides the overlay at startup. Show reveals it with a translucent black backing,
 * which the caller can switch off. FadeScene runs a coroutine that fades in over 0.5 seconds,
 * loads the scene, then fades out on imgFade, so the fade-out finishes only if that image outlives
 * the scene change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Indicator : DGSingleton<Indicator>
{
		public Canvas canvas;
		public GameObject indicator;
		public Image imgFade;
		public Image imgBlack;

		public override void Awake ()
		{
				base.Awake ();
				Hide ();
		}

		void OnEnable ()
		{

		}

		public void Show (bool black = true)
		{
				if (indicator != null) {
						indicator.SetActive (true);
						imgBlack.enabled = black;
						// Alpha 50 of 255 gives a light dim; the color is reset on every Show,
						// even when the image is disabled.
						imgBlack.color = new Color32 (0, 0, 0, 50);
				}
		}

		public void Hide ()
		{
				if (indicator != null) {
						indicator.SetActive (false);
				}
		}

		public void FadeScene (string sceneName)
		{
				StartCoroutine (_fadeScene (sceneName));
		}

		IEnumerator _fadeScene (string sceneName)
		{	
				imgFade.gameObject.SetActive (true);
				imgFade.color = new Color32 (0, 0, 0, 0);
				Tweener t = imgFade.DOFade (1.0f, 0.5f);
				yield return t.WaitForCompletion ();
				SceneManager.LoadScene (sceneName);
				imgFade.DOFade (0.0f, 0.5f).OnComplete (() => {
						imgFade.gameObject.SetActive(false);
				});				
		}

		public bool IsActive ()
		{
				// Unlike Show and Hide, this has no null check, so indicator must be assigned
				// before it is called.
				return indicator.activeSelf;
		}


}
