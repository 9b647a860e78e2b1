/*
 * A popup whose confirm button quits the application; closing is inherited from PopupClose.
 */
using UnityEngine;

public class PopupExit : PopupClose
{

		public void OnExitYes ()
		{
				Application.Quit ();
		}
}
