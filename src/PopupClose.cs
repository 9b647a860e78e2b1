/*
 * Base behaviour for popups. Close hides the popup's parent object, first playing a closing
 * animation state when the Animator has one, and helper methods forward button sounds and
 * analytics events. The isClosing flag makes repeat Close calls return early while the animation
 * plays.
 */
using UnityEngine;
using DG.Tweening;

public class PopupClose : MonoBehaviour
{
		bool isClosing = false;

		public void Close ()
		{
				if (this.isClosing == true) {
						return;
				}

				this.isClosing = true;


				if (transform.parent != null) {
						if (transform.GetComponent<Animator> () != null) {
								// HasState expects the hash of the full layer-and-state path;
								// popups without this state are hidden immediately.
								int stateData = Animator.StringToHash ("Base Layer.PopUp R");
								if (transform.GetComponent<Animator> ().HasState (0, stateData)) {
										transform.GetComponent<Animator> ().Play ("PopUp R", 0, 0f);
										// The length is read right after Play; a DOTween delayed
										// call then waits that many seconds before clearing
										// isClosing and hiding the parent.
										float length = transform.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).length;

										DOVirtual.DelayedCall (length, () => {
												this.isClosing = false;
												transform.parent.gameObject.SetActive (false);
										});
								} else {
										this.isClosing = false;
										transform.parent.gameObject.SetActive (false);
								}
						} else {
								this.isClosing = false;
								transform.parent.gameObject.SetActive (false);
						}
				}
		}

		public void OnPlaySound (string clipName)
		{
				if (SoundManager.Instance != null) {
						SoundManager.Instance.PlayFx (clipName);
				}
		}

		public void OnLogEventInHouse (string eventName)
		{
				if (ObjectController.Instance != null) {
						ObjectController.Instance.LogEventGAv4ForButton ("InHouse", eventName);
				}
		}

		public void OnLogEventPopup (string eventName)
		{
				if (ObjectController.Instance != null) {
						ObjectController.Instance.LogEventGAv4ForButton ("Popup", eventName);
				}
		}
}
