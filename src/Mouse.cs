/*
 * Shows arrows for the allowed swipe directions and answers whether a swipe matches one of them.
 * The arrows' active state is the only record of which moves are allowed.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;

public class Mouse : MonoBehaviour {

	public GameObject m_left;
	public GameObject m_right;
	public GameObject m_top;
	public GameObject m_bottom;
	public Transform m_rookie;
	public GameObject m_reverseMask;
	public GameObject m_endReverseMask;

	/// <summary>
	/// Hides all four arrows first, so directions from an earlier call do not linger. An empty list
	/// leaves none shown, and duplicate directions are harmless.
	/// </summary>
	public void SetArrow(List<EasyTouch.SwipeDirection> directions) {
		m_left.SetActive(false);
		m_right.SetActive(false);
		m_top.SetActive(false);
		m_bottom.SetActive(false);
		for (int i = 0; i < directions.Count; i++) {
			if (directions[i] == EasyTouch.SwipeDirection.Left) {
				m_left.SetActive(true);
			}
			else if (directions[i] == EasyTouch.SwipeDirection.Right) {
				m_right.SetActive(true);
			}
			else if (directions[i] == EasyTouch.SwipeDirection.Up) {
				m_top.SetActive(true);
			}
			else if (directions[i] == EasyTouch.SwipeDirection.Down) {
				m_bottom.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Reads back the state set by SetArrow. Any other direction, or an arrow hidden elsewhere,
	/// yields false.
	/// </summary>
	public bool IsMovableDirection(EasyTouch.SwipeDirection direction) {
		if (direction == EasyTouch.SwipeDirection.Left) {
			if (m_left.activeSelf) {
				return true;
			}
		}
		else if (direction == EasyTouch.SwipeDirection.Right) {
			if (m_right.activeSelf) {
				return true;
			}
		}
		else if (direction == EasyTouch.SwipeDirection.Up) {
			if (m_top.activeSelf) {
				return true;
			}
		}
		else if (direction == EasyTouch.SwipeDirection.Down) {
			if (m_bottom.activeSelf) {
				return true;
			}
		}

		return false;

	}
}
