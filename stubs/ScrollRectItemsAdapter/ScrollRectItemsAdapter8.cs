// Stand-in for frame8's scroll-rect items adapter (not the real package): makes one views holder per item
// under the scroll view's content and lays them out by the item sizes, spacing and padding (no recycling).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter
{
    [Serializable]
    public class BaseParams
    {
        public ScrollRect scrollRect;
        public RectTransform content;
        public float contentSpacing;
        public RectOffset contentPadding = new RectOffset();
    }

    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int itemIndex;

        public void Init(RectTransform rootPrefab, int itemIndex, bool activateRootGameObject = true, bool callCollectViews = true)
        {
            this.itemIndex = itemIndex;
            GameObject copy = UnityEngine.Object.Instantiate(rootPrefab.gameObject);
            // Named by item, so that the host can tell the rows apart.
            copy.name = rootPrefab.name + " " + itemIndex;
            root = copy.transform as RectTransform;
            if (activateRootGameObject)
            {
                copy.SetActive(true);
            }
            if (callCollectViews)
            {
                CollectViews();
            }
        }

        public virtual void CollectViews()
        {
        }
    }

    public abstract class ScrollRectItemsAdapter8<TParams, TItemViewsHolder> : IDisposable
        where TParams : BaseParams
        where TItemViewsHolder : BaseItemViewsHolder
    {
        protected TParams _Params;
        readonly List<TItemViewsHolder> m_holders = new List<TItemViewsHolder>();

        public void Init(TParams parms)
        {
            DestroyHolders();
            _Params = parms;
        }

        public virtual void ChangeItemCountTo(int itemsCount)
        {
            DestroyHolders();
            bool horizontal = _Params.scrollRect != null && _Params.scrollRect.horizontal;
            RectOffset padding = _Params.contentPadding ?? new RectOffset();
            float offset = horizontal ? padding.left : padding.top;
            for (int i = 0; i < itemsCount; i++)
            {
                if (i > 0)
                {
                    offset += _Params.contentSpacing;
                }
                TItemViewsHolder holder = CreateViewsHolder(i);
                m_holders.Add(holder);
                holder.root.SetParent(_Params.content, false);
                Vector2 at = holder.root.anchoredPosition;
                holder.root.anchoredPosition = horizontal ? new Vector2(offset, at.y) : new Vector2(at.x, -offset);
                offset += horizontal ? GetItemWidth(i) : GetItemHeight(i);
                UpdateViewsHolder(holder);
            }
            if (_Params.content != null)
            {
                Vector2 size = _Params.content.sizeDelta;
                _Params.content.sizeDelta = horizontal ? new Vector2(offset + padding.right, size.y) : new Vector2(size.x, offset + padding.bottom);
            }
        }

        protected abstract float GetItemHeight(int index);

        protected abstract float GetItemWidth(int index);

        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);

        public void Dispose()
        {
            DestroyHolders();
        }

        void DestroyHolders()
        {
            foreach (TItemViewsHolder holder in m_holders)
            {
                if (holder.root != null)
                {
                    UnityEngine.Object.Destroy(holder.root.gameObject);
                }
            }
            m_holders.Clear();
        }
    }
}
