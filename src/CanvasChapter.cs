/*
 * Runs a horizontally paged panel of game modes, with pages 800 units apart and three pages by
 * default, navigated by swipes or by NextPage and PrevPage. Drags move the panel with the finger;
 * when a drag ends, the last horizontal swipe direction picks NextPage or PrevPage. Those clamp
 * the page index, set the shared game mode, toggle the arrow buttons, move the indicator dot and
 * tween the panel into place. m_isMoving blocks another page change until the 0.3-second tween
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using DG.Tweening;

public class CanvasChapter : MonoBehaviour
{
    public RectTransform m_scrollPanel;
    /// <summary>
    /// Current page; kept between 0 and m_maxScrollIndex minus one.
    /// </summary>
    public int m_scrollIndex = 0;
    public Camera m_camera;

    public RectTransform[] m_dots;
    public RectTransform m_curDot;

    public GameObject m_btnLeft, m_btnRight;

	/// <summary>
	/// Page count; NextPage clamps the index to one less than this.
	/// </summary>
	public int m_maxScrollIndex = 3;

	[HideInInspector]
	public bool m_isMoving = false;
    /// <summary>
    /// Last touch position, so each drag event moves the panel only by the change since the
    /// previous one.
    /// </summary>
    Vector2 m_prevPos;
    /// <summary>
    /// Last horizontal swipe seen in the current drag; purely vertical swipes never overwrite it.
    /// </summary>
    EasyTouch.SwipeDirection m_lastDirection = EasyTouch.SwipeDirection.None;

    void OnEnable()
    {
        SetEasyTouch(true);
    }

    void OnDisable()
    {
        SetEasyTouch(false);
    }

    void SetEasyTouch(bool isEnable)
    {
        if (isEnable)
        {
            // Register Events
            EasyTouch.On_Drag += OnDrag;
            EasyTouch.On_DragEnd += OnDragEnd;

            EasyTouch.On_DragStart += OnDragStart;
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;
        }
        else
        {
            // Unregister Event
            EasyTouch.On_Drag -= OnDrag;
            EasyTouch.On_DragEnd -= OnDragEnd;

            EasyTouch.On_DragStart -= OnDragStart;
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;
        }
    }

    void OnTouchUp(Gesture gesture)
    {
        if (gesture != null && gesture.pickedObject != null)
        {
        }
    }

    /// <summary>
    /// Seeding m_prevPos at touch start keeps the first drag event from jumping by the distance
    /// from an older position.
    /// </summary>
    void OnTouchStart(Gesture gesture)
    {
        if (gesture != null && gesture.pickedObject != null)
        {
            m_prevPos = gesture.position;
        }
    }

    void OnDragStart(Gesture gesture)
    {
        if (gesture != null && gesture.pickedObject != null)
        {
            m_lastDirection = EasyTouch.SwipeDirection.None;
        }
    }

    void OnDrag(Gesture gesture)
    {
        if (gesture != null && gesture.pickedObject != null)
        {
            Vector2 offset = gesture.position - m_prevPos;

            // Only the x change is applied, so the panel slides sideways and never vertically.
            m_scrollPanel.anchoredPosition += new Vector2(offset.x, 0);
            m_prevPos = gesture.position;

            if (gesture.swipe == EasyTouch.SwipeDirection.Left || gesture.swipe == EasyTouch.SwipeDirection.DownLeft || gesture.swipe == EasyTouch.SwipeDirection.UpLeft ||
                gesture.swipe == EasyTouch.SwipeDirection.Right || gesture.swipe == EasyTouch.SwipeDirection.DownRight || gesture.swipe == EasyTouch.SwipeDirection.UpRight)
            {
                m_lastDirection = gesture.swipe;
            }
        }
    }

    void OnDragEnd(Gesture gesture)
    {
        if (gesture != null && gesture.pickedObject != null)
        {
            // A leftward swipe shows the next page and a rightward one the previous page; each
            // drag starts with no direction, so a drag without horizontal movement turns nothing.
            if (m_lastDirection == EasyTouch.SwipeDirection.Left || m_lastDirection == EasyTouch.SwipeDirection.DownLeft || m_lastDirection == EasyTouch.SwipeDirection.UpLeft)
            {
                NextPage();
            }
            else if (m_lastDirection == EasyTouch.SwipeDirection.Right || m_lastDirection == EasyTouch.SwipeDirection.DownRight || m_lastDirection == EasyTouch.SwipeDirection.UpRight)
            {
                PrevPage();
            }
        }
    }

    public void NextPage()
    {
        if (m_isMoving == true)
            return;

        if (SoundManager.Instance != null)
            SoundManager.Instance.PlayFx("Button");

        // With m_maxScrollIndex 3, moving on from page 2 gives 3, which is clamped back to 2, so
        // the panel just re-settles at -1600.
        ++m_scrollIndex;
        if (m_maxScrollIndex <= m_scrollIndex)
        {
            m_scrollIndex = m_maxScrollIndex - 1;
        }

        // Page 0 is Normal, 1 Dark and 2 Time; any higher page leaves the mode and arrows as they
        // were. The left arrow hides on the first page and the right arrow on the last.
        if (m_scrollIndex == 0)
        {
            Static.s_gameMode = GameMode.Normal;

            if (m_btnLeft != null)
                m_btnLeft.SetActive(false);
        }
        else if (m_scrollIndex == 1)
        {
            Static.s_gameMode = GameMode.DarkMode;

            if (m_btnLeft != null)
                m_btnLeft.SetActive(true);
            if (m_btnRight != null)
                m_btnRight.SetActive(true);
        }
        else if (m_scrollIndex == 2)
        {
            Static.s_gameMode = GameMode.Time;

            if (m_btnRight != null)
                m_btnRight.SetActive(false);
        }

        if (m_curDot != null && m_dots != null && m_dots.Length > m_scrollIndex)
        {
            // Reparenting the dot under the target page's marker and tweening it to (0, 3) slides
            // it onto that marker.
            m_curDot.SetParent(m_dots[m_scrollIndex]);
            m_curDot.DOAnchorPos(new Vector2(0, 3), 0.3f);
        }
		m_isMoving = true;
		// The panel's x is minus the page index times 800, so page 1 sits at -800; the moving flag
		// clears in OnComplete.
		m_scrollPanel.DOAnchorPos(new Vector2(-m_scrollIndex * 800f, 0), 0.3f).OnComplete(() =>
		{
			m_isMoving = false;
		});
    }

    public void PrevPage()
    {
		if (m_isMoving == true)
			return;
		
        if (SoundManager.Instance != null)
            SoundManager.Instance.PlayFx("Button");

        --m_scrollIndex;
        // From page 0 the index would become -1 and is held at 0, so the panel animates back to 0.
        if(m_scrollIndex <= 0)
        {
            m_scrollIndex = 0;
        }

        if (m_scrollIndex == 0)
        {
            Static.s_gameMode = GameMode.Normal;

            if (m_btnLeft != null)
                m_btnLeft.SetActive(false);
        }
        else if (m_scrollIndex == 1)
        {
            Static.s_gameMode = GameMode.DarkMode;

            if (m_btnLeft != null)
                m_btnLeft.SetActive(true);
            if (m_btnRight != null)
                m_btnRight.SetActive(true);
        }
        else if (m_scrollIndex == 2)
        {
            Static.s_gameMode = GameMode.Time;

            if (m_btnRight != null)
                m_btnRight.SetActive(false);
        }

        if (m_curDot != null && m_dots != null && m_dots.Length > m_scrollIndex)
        {
            m_curDot.SetParent(m_dots[m_scrollIndex]);
            m_curDot.DOAnchorPos(new Vector2(0, 3), 0.3f);
        }
		m_isMoving = true;
		m_scrollPanel.DOAnchorPos(new Vector2(-m_scrollIndex * 800f, 0), 0.3f).OnComplete(() =>
		{
			m_isMoving = false;
		});
    }
}
