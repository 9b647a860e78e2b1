/*
 * Builds a 21-row level picker for the selected chapter and game mode, in which each row holds
 * level buttons and one row is a banner instead of levels. OnEnable calls UpdateItems, which
 * creates fresh row data, reads the last reached level for the current mode and chapter from
 * Static, flags the banner row, and passes data, params and that level to the nested
 * ScrollRectAdapter before scrolling the content. The adapter gives every row the prefab's size.
 * Whenever a row holder is created or recycled, it numbers the buttons, skips the banner row, and
 * sets lock and completion images against the last reached level.
 */
using System.Collections.Generic;
using UnityEngine;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using frame8.Logic.Misc.Visual.UI;
using UnityEngine.UI;

public class ScrollViewAdapter : MonoBehaviour
{
    public GameObject m_prefab;
    public ScrollRect m_scrollView;
    public RectTransform m_contents;

    [SerializeField]
    private ListParams m_params;

    private ScrollRectAdapter m_scrollRectAdapter;
    private List<LevelList> m_listData = new List<LevelList>(); // List of data that will be passed to the ScrollRect

    #region Unity calls

    void OnDestroy()
    {
        // Don't forget to dispose the item views holder (a.k.a items adapter) !

        if (m_scrollRectAdapter != null)
            m_scrollRectAdapter.Dispose();
    }

    /// <summary>
    /// Runs on every enable, so reopening the list picks up a changed mode, chapter or progress.
    /// </summary>
    void OnEnable()
    {
        UpdateItems();
    }

    private void UpdateItems()
    {
        // New LevelList objects replace the old ones each time, so a banner flag set on an earlier
        // enable never carries over; the count of 21 matches the ChangeItemCountTo call below.
        m_listData.Clear();
        m_listData.Capacity = 21;

        for (int i = 0; i < 21; i++)
        {
            m_listData.Add(new LevelList());
        }
        // Both stay 0 for any other game mode, which puts the selected row at 0 and the banner on
        // row 1.
        int selectedRow = 0;
        int lastLevel = 0;
        if(Static.s_gameMode == GameMode.Normal)
        {
            // Integer division by 5 gives the row of the last level, e.g. a last level of 12 lands
            // in row 2; values 0 to 104 map to rows 0 to 20.
            selectedRow = Static.s_mode1LastLevel[Static.s_selectedChapter] / 5;
            lastLevel = Static.s_mode1LastLevel[Static.s_selectedChapter];
        }
        else if(Static.s_gameMode == GameMode.DarkMode)
        {
            selectedRow = Static.s_mode2LastLevel[Static.s_selectedChapter] / 5;
            lastLevel = Static.s_mode2LastLevel[Static.s_selectedChapter];
        }
        else if(Static.s_gameMode == GameMode.Time)
        {
            selectedRow = Static.s_mode3LastLevel[Static.s_selectedChapter] / 5;
            lastLevel = Static.s_mode3LastLevel[Static.s_selectedChapter];
        }
        // The banner goes on the row after the selected one, so a last level of 12 puts it on row
        // 3; row 20 is the last row, so there the banner takes that row itself.
        if(selectedRow == 20)
        {
            m_listData[selectedRow].m_isBanner = true;
        }
        else
        {
            m_listData[selectedRow + 1].m_isBanner = true;
        }

        // Init stuff
        if (m_scrollRectAdapter == null)
            m_scrollRectAdapter = new ScrollRectAdapter();

        // Set data for each item that is displayed
        m_scrollRectAdapter.InitData(m_listData, m_params, lastLevel);

        // Reload the scrollView to update the count of items and the views
        m_scrollRectAdapter.ChangeItemCountTo(21);
        // Scrolls the content by (selectedRow - 1) row heights plus spacings and the top padding,
        // so the view starts about one row above the selected row; e.g. row 2 with 100-pixel rows
        // and spacing 10 scrolls by 110 plus the padding.
        m_contents.anchoredPosition = new Vector2(0f, (selectedRow - 1) * (m_params.contentSpacing + m_prefab.GetComponent<RectTransform>().rect.height) + m_params.contentPadding.top);
    }
    #endregion

    #region ScrollRectAdapter
    [System.Serializable]
    public class ListParams : BaseParams
    {
        /// <summary>
        /// Row template used both for the item size in InitData and for building each views holder.
        /// </summary>
        public RectTransform m_itemPrefab;
    }

    // This is a classic ViewsHolder. You create one by implementing `CreateViewsHolder`, and return an instance of a subclass of this
    public sealed class ItemViewHolder : BaseItemViewsHolder
    {
        /// <summary>
        /// Filled in the row's child order, so index 2 is the third LevelCell child, which also
        /// carries the banner border.
        /// </summary>
        public List<LevelCell> m_buttons = new List<LevelCell>();

        /// <summary>
        /// Collects each direct child of the row root that has a LevelCell and gives its button the
        /// house sprite when ObjectController exists; deeper descendants are not scanned.
        /// </summary>
        public override void CollectViews()
        {
            base.CollectViews();

            if (root != null)
            {
                for (int i = 0; i < root.childCount; ++i)
                {
                    if (root.GetChild(i).GetComponent<LevelCell>() != null)
                    {
                        m_buttons.Add(root.GetChild(i).GetComponent<LevelCell>());
                        if (ObjectController.Instance != null)
                            root.GetChild(i).GetComponent<LevelCell>().m_btnLevel.image.sprite = ObjectController.Instance.m_house;
                    }
                }
            }
        }
    }
    public sealed class ScrollRectAdapter : ScrollRectItemsAdapter8<ListParams, ItemViewHolder>
    {
        /// <summary>
        /// Width for a horizontal scroll rect, otherwise height, taken from the item prefab.
        /// </summary>
        float m_prefabSize;

        /// <summary>
        /// One size per row, all equal to m_prefabSize; GetItemHeight and GetItemWidth both read
        /// it.
        /// </summary>
        float[] m_itemsSizessToUse; 

        private List<LevelList> m_levelList;
        private int m_currentLevel;
        /// <summary>
        /// Index of the data entry flagged as banner; if more than one were flagged, the last one
        /// would win.
        /// </summary>
        private int m_bannerIndex;

        public ScrollRectAdapter() { }

        // Helper method that must be called before the list is actually used
        public void InitData(List<LevelList> data, ListParams parms, int currentLevel)
        {
            // The list is kept by reference, so it must already hold the banner flag before this
            // call, and its count sets the size array.
            m_levelList = data;
            for (int i = 0; i < m_levelList.Count; ++i)
            {
                if (m_levelList[i].m_isBanner)
                {
                    m_bannerIndex = i;
                }
            }
            m_currentLevel = currentLevel;            
            if (parms.scrollRect.horizontal)
                m_prefabSize = parms.m_itemPrefab.rect.width;
            else
                m_prefabSize = parms.m_itemPrefab.rect.height;

            // Sizes are filled before Init(parms) so the array is ready by the time the base
            // adapter is initialized.
            InitSizes();

            Init(parms);
        }

        void InitSizes()
        {
            int count = m_levelList.Count;
            // The array is reused when the row count is unchanged and reallocated otherwise.
            if (m_itemsSizessToUse == null || count != m_itemsSizessToUse.Length)
                m_itemsSizessToUse = new float[count];
            for (int i = 0; i < count; ++i)
                m_itemsSizessToUse[i] = m_prefabSize;
        }

        public override void ChangeItemCountTo(int itemsCount)
        {
            base.ChangeItemCountTo(itemsCount);
        }
        protected override float GetItemHeight(int index)
        {
            return m_itemsSizessToUse[index];
        }

        protected override float GetItemWidth(int index)
        {
            return m_itemsSizessToUse[index];
        }

        /// <summary>
        /// A recycled holder may have shown the banner or another row before, so every visible
        /// property is set again in both branches.
        /// </summary>
        protected override void UpdateViewsHolder(ItemViewHolder newOrRecycled)
        {
            if(newOrRecycled.itemIndex != m_bannerIndex)
            {
                for (int i = 0; i < newOrRecycled.m_buttons.Count; ++i)
                {
                    // Turned back on because a holder last used for the banner row has these
                    // disabled.
                    newOrRecycled.m_buttons[i].m_btnLevel.image.enabled = true;
                    newOrRecycled.m_buttons[i].m_btnLevel.enabled = true;
                    newOrRecycled.m_buttons[i].m_textLevel.enabled = true;
                    // Rows after the banner shift back by one row, so with the banner on row 3,
                    // row 4 shows levels 16 to 20 rather than 21 to 25; the numbering assumes five
                    // buttons per row.
                    if (m_bannerIndex < newOrRecycled.itemIndex)
                    {
                        newOrRecycled.m_buttons[i].m_btnIndex = (newOrRecycled.itemIndex - 1) * 5 + i + 1;
                        newOrRecycled.m_buttons[i].m_textLevel.text = ((newOrRecycled.itemIndex - 1) * 5 + i + 1).ToString();
                    }
                    else
                    {
                        newOrRecycled.m_buttons[i].m_btnIndex = newOrRecycled.itemIndex * 5 + i + 1;
                        newOrRecycled.m_buttons[i].m_textLevel.text = (newOrRecycled.itemIndex * 5 + i + 1).ToString();
                    }
                    // With a last level of 12, button 14 gives 13 > 12 and is locked, button 13
                    // gives 12 and is the open current level, and buttons 1 to 12 show a
                    // completion image.
                    if (newOrRecycled.m_buttons[i].m_btnIndex - 1 > m_currentLevel)
                    {
                        newOrRecycled.m_buttons[i].m_imageLock.gameObject.SetActive(true);
                        if (ObjectController.Instance != null && ObjectController.Instance.m_locker != null)
                            newOrRecycled.m_buttons[i].m_imageLock.sprite = ObjectController.Instance.m_locker;
                        newOrRecycled.m_buttons[i].m_imageComplete.gameObject.SetActive(false);
                        newOrRecycled.m_buttons[i].m_btnLevel.enabled = false;
                    }
                    else
                    {
                        newOrRecycled.m_buttons[i].m_imageLock.gameObject.SetActive(false);
                        newOrRecycled.m_buttons[i].m_btnLevel.enabled = true;
                        if (newOrRecycled.m_buttons[i].m_btnIndex - 1 != m_currentLevel)
                        {
                            newOrRecycled.m_buttons[i].m_imageComplete.gameObject.SetActive(true);
                            if (ObjectController.Instance != null)
                            {
                                // A new random completion sprite is picked each time a row is
                                // refreshed, so a row can change its look when scrolled away and
                                // back.
                                int spriteIndex = Random.Range(0, ObjectController.Instance.m_completeSprites.Length);
                                newOrRecycled.m_buttons[i].m_imageComplete.sprite = ObjectController.Instance.m_completeSprites[spriteIndex];
                            }
                        }
                        else
                        {
                            newOrRecycled.m_buttons[i].m_imageComplete.gameObject.SetActive(false);
                        }
                    }
                }
                // Needs at least three LevelCell children per row.
                newOrRecycled.m_buttons[2].m_boarderBanner.gameObject.SetActive(false);
            }
            else
            {
                // Banner row: all level visuals are hidden and only the border on the third button
                // is shown.
                for (int i = 0; i < newOrRecycled.m_buttons.Count; ++i)
                {
                    newOrRecycled.m_buttons[i].m_btnLevel.image.enabled = false;
                    newOrRecycled.m_buttons[i].m_btnLevel.enabled = false;
                    newOrRecycled.m_buttons[i].m_textLevel.enabled = false;
                    newOrRecycled.m_buttons[i].m_imageLock.gameObject.SetActive(false);
                    newOrRecycled.m_buttons[i].m_imageComplete.gameObject.SetActive(false);
                }
                newOrRecycled.m_buttons[2].m_boarderBanner.gameObject.SetActive(true);
                if (ObjectController.Instance != null && ObjectController.Instance.m_bannerBoarder != null)
                {
                    newOrRecycled.m_buttons[2].m_boarderBanner.sprite = ObjectController.Instance.m_bannerBoarder;
                }
            }      
        }

        protected override ItemViewHolder CreateViewsHolder(int itemIndex)
        {
            ItemViewHolder instance = new ItemViewHolder();
            // Builds the holder from the item prefab for the given row index.
            instance.Init(_Params.m_itemPrefab, itemIndex, true, true);

            return instance;
        }
    }

    #endregion
}
