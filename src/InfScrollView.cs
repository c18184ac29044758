using UnityEngine;

using System.Collections.Generic;
using System;

/// <summary>
/// Recycling scroll list over an NGUI scroll view, the general form of ClubHistoryView: one item
/// type, entries addressed by index. OnCreateItemObject makes the pooled rows (each holds a
/// BaseScrollItem), OnGetItemInfo gives the entry of an index (null = not shown), and only the
/// rows in view are active, refilled as the panel clips.
/// </summary>
public class InfScrollView : BaseMonoBehaviour
{
    public delegate void OnInitItem(GameObject item);

    public Func<int, object> OnGetItemInfo;
    public Func<GameObject> OnCreateItemObject;
    public Action<int> ClickItem;

    [SerializeField]
    UIScrollView m_scrollView;

    [SerializeField]
    private float paddingX;
    [SerializeField]
    private float paddingY;
    [SerializeField]
    private int maxItem;
    [SerializeField]
    private int supplyItem;

    List<BaseScrollItem> m_itemPool;
    /// <summary>
    /// Info index of each shown entry, in list order; entries whose info is null are left out.
    /// </summary>
    List<int> m_infoIndex = new List<int>();
    /// <summary>
    /// List position to the pooled row showing it.
    /// </summary>
    Dictionary<int, BaseScrollItem> m_shownItem = new Dictionary<int, BaseScrollItem>();

    UIPanel m_panel;
    UIWidget m_extent;
    bool m_isVertical;

    float m_itemHalfSize;
    float m_viewSize;
    Vector2 m_oriClipOffset;
    Vector3 m_oriPanelPos;

    int m_start;
    int m_count;
    float m_offset;

    public bool Init(OnInitItem InitFunc = null, int _paddingX = 0, int _paddingY = 0, string removeWidget = "")
    {
        // A second Init on the same scroll view replaces the rows and extent of the first.
        for (int i = 0; m_itemPool != null && i < m_itemPool.Count; i++)
        {
            Destroy(m_itemPool[i].gameObject);
        }
        if (m_extent != null)
        {
            Destroy(m_extent.gameObject);
        }
        m_itemPool = new List<BaseScrollItem>();
        m_shownItem.Clear();
        m_infoIndex.Clear();

        if (m_scrollView == null)
        {
            m_scrollView = GetComponent<UIScrollView>();
        }
        if (m_scrollView == null)
        {
            Debug.LogError("UIScrollView가 없어 무한 스크롤을 생성하지 못하였습니다.");
            return false;
        }

        m_panel = m_scrollView.GetComponent<UIPanel>();
        if (m_panel == null)
        {
            Debug.LogError("UIpanel이 없어 무한 스크롤을 생성하지 못하였습니다.");
            return false;
        }

        m_isVertical = m_scrollView.movement == UIScrollView.Movement.Vertical;
        m_oriPanelPos = m_panel.transform.localPosition;
        m_oriClipOffset = m_panel.clipOffset;
        m_viewSize = m_isVertical ? m_panel.GetViewSize().y - m_panel.clipSoftness.y : m_panel.GetViewSize().x - m_panel.clipSoftness.x;

        // At least 4 extra pooled items cover the items that enter view during one scroll step.
        if (supplyItem < 4)
        {
            supplyItem = 4;
        }

        GameObject item = (OnCreateItemObject != null) ? AddItemPool(OnCreateItemObject()) : null;
        if (item == null)
        {
            Debug.LogError("무한 스크롤에 아이템이 생성되지 못하였습니다.");
            return false;
        }
        if (InitFunc != null)
        {
            InitFunc(item);
        }

        // The first row is briefly activated under the scroll view so its widget bounds can be
        // measured; the world-space size is brought back to the scroll view's scale.
        item.SetActive(true);
        Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(item.transform, removeWidget);
        item.SetActive(false);
        Vector3 scale = m_scrollView.transform.lossyScale;

        m_itemHalfSize = m_isVertical ? bound.extents.y / Mathf.Max(scale.y, 0.0001f) + paddingY + _paddingY : bound.extents.x / Mathf.Max(scale.x, 0.0001f) + paddingX + _paddingX;
        // An item without widgets still takes one unit, so positions stay apart.
        if (m_itemHalfSize <= 0f)
        {
            m_itemHalfSize = 1f;
        }

        // Enough rows to fill the view, plus the supply margin.
        int needItem = (int)(m_viewSize / (m_itemHalfSize * 2f)) + supplyItem;
        int poolCount = maxItem < needItem ? needItem : maxItem;

        for (int i = 1; i < poolCount; i++)
        {
            GameObject poolItem = AddItemPool(OnCreateItemObject());
            if (poolItem != null && InitFunc != null)
            {
                InitFunc(poolItem);
            }
        }

        // An empty widget as long as the whole list, so the scroll view's bounds cover the rows
        // that are not active.
        m_extent = new GameObject("InfScrollExtent").AddComponent<UIWidget>();
        Utility.MoveChildObject(m_scrollView.transform, m_extent.transform, false, false);
        m_extent.transform.localScale = Vector3.one;

        m_panel.onClipMove = UpdateScroll;

        if (m_itemPool.Count == 0)
        {
            Debug.LogError("무한 스크롤에 아이템이 생성되지 못하였습니다.");
        }
        return m_itemPool.Count != 0;
    }

    GameObject AddItemPool(GameObject item)
    {
        if (item == null)
        {
            Debug.LogError("infScroll을 생성할 수 없습니다.");
            return null;
        }

        BaseScrollItem scrollItem = item.GetComponent<BaseScrollItem>();
        if (scrollItem == null)
        {
            Debug.LogError("infScroll에 아이템 컴포넌트가 없습니다.");
            return null;
        }

        Utility.MoveChildObject(m_scrollView.transform, item.transform, false, false);
        Utility.RemoveCloneByName(item);
        if (item.GetComponent<UIDragScrollView>() == null)
        {
            item.AddComponent<UIDragScrollView>().scrollView = m_scrollView;
        }

        // ClickItem is read at click time, so it may be set after Init.
        scrollItem.ClickItem = (index) =>
        {
            if (ClickItem != null)
            {
                ClickItem(index);
            }
        };

        item.SetActive(false);
        m_itemPool.Add(scrollItem);
        return item;
    }

    /// <summary>
    /// Shows the entries start .. start + count - 1 from the top of the list, the first one offset
    /// along the scroll by offset.
    /// </summary>
    public void OpenScroll(int start, int count, float offset = 0f)
    {
        if (m_panel == null)
            return;

        m_start = start;
        m_count = count;
        m_offset = offset;
        SetInfoIndex();
        ResetPosition();
    }

    /// <summary>
    /// Re-reads count entries and redraws the rows in view, keeping the scroll position unless
    /// resetPosition is true.
    /// </summary>
    public void UpdateCurScrollView(int count, bool resetPosition)
    {
        if (m_panel == null)
            return;

        m_count = count;
        SetInfoIndex();
        if (resetPosition)
        {
            ResetPosition();
        }
        else
        {
            UpdateItems(true);
        }
    }

    /// <summary>
    /// Redraws the row showing the entry of this info index, if it is in view.
    /// </summary>
    public void SelectItemUpdate(int index)
    {
        if (m_panel == null)
            return;

        var itr = m_shownItem.GetEnumerator();
        while (itr.MoveNext())
        {
            BaseScrollItem item = itr.Current.Value;
            if (item.m_InfoIndex == index)
            {
                item.UpdateItem(OnGetItemInfo(index));
            }
        }
    }

    /// <summary>
    /// Scrolls back to the start of the list.
    /// </summary>
    public void ResetPosition()
    {
        if (m_panel == null)
            return;

        m_scrollView.DisableSpring();
        m_panel.transform.localPosition = m_oriPanelPos;
        m_panel.clipOffset = m_oriClipOffset;
        UpdateItems(true);
    }

    void SetInfoIndex()
    {
        m_infoIndex.Clear();
        for (int i = m_start; i < m_start + m_count; i++)
        {
            if (OnGetItemInfo(i) != null)
            {
                m_infoIndex.Add(i);
            }
        }

        // The extent runs from the list start to the end of the last entry.
        float length = m_offset + m_infoIndex.Count * m_itemHalfSize * 2f;
        if (m_isVertical)
        {
            m_extent.width = 2;
            m_extent.height = Mathf.Max(2, (int)length);
            m_extent.transform.localPosition = new Vector3(m_oriClipOffset.x, GetStartPos() - length / 2f, 0f);
        }
        else
        {
            m_extent.width = Mathf.Max(2, (int)length);
            m_extent.height = 2;
            m_extent.transform.localPosition = new Vector3(GetStartPos() + length / 2f, m_oriClipOffset.y, 0f);
        }
    }

    /// <summary>
    /// Panel-space position of the list start: the top edge of the view (vertical) or its left
    /// edge (horizontal) at the original scroll position.
    /// </summary>
    float GetStartPos()
    {
        return m_isVertical ? m_oriClipOffset.y + m_viewSize / 2f : m_oriClipOffset.x - m_viewSize / 2f;
    }

    /// <summary>
    /// Distance along the list, from its start, of a panel-space position.
    /// </summary>
    float GetListDistance(float pos)
    {
        return m_isVertical ? GetStartPos() - m_offset - pos : pos - GetStartPos() - m_offset;
    }

    void UpdateScroll(UIPanel panel)
    {
        UpdateItems(false);
    }

    /// <summary>
    /// Activates a row for every entry in view (one more on each side) and releases the rows of
    /// entries out of view. With refresh, every row is released and refilled first.
    /// </summary>
    void UpdateItems(bool refresh)
    {
        float itemSize = m_itemHalfSize * 2f;
        float clipCenter = m_isVertical ? m_panel.clipOffset.y : m_panel.clipOffset.x;
        float viewA = GetListDistance(clipCenter + (m_isVertical ? m_viewSize / 2f : -m_viewSize / 2f));
        float viewB = GetListDistance(clipCenter + (m_isVertical ? -m_viewSize / 2f : m_viewSize / 2f));

        int first = Mathf.Max(0, Mathf.FloorToInt(viewA / itemSize) - 1);
        int last = Mathf.Min(m_infoIndex.Count - 1, Mathf.CeilToInt(viewB / itemSize));
        last = Mathf.Min(last, first + m_itemPool.Count - 1);

        List<int> release = new List<int>();
        var itr = m_shownItem.GetEnumerator();
        while (itr.MoveNext())
        {
            if (refresh || itr.Current.Key < first || last < itr.Current.Key)
            {
                release.Add(itr.Current.Key);
            }
        }
        for (int i = 0; i < release.Count; i++)
        {
            m_shownItem[release[i]].SetActive(false);
            m_shownItem.Remove(release[i]);
        }

        for (int pos = first; pos <= last; pos++)
        {
            if (m_shownItem.ContainsKey(pos))
                continue;

            BaseScrollItem item = GetFreeItem();
            if (item == null)
                break;

            float center = (pos + 0.5f) * itemSize;
            if (m_isVertical)
            {
                item.transform.localPosition = new Vector3(0f, GetStartPos() - m_offset - center, 0f);
            }
            else
            {
                item.transform.localPosition = new Vector3(GetStartPos() + m_offset + center, 0f, 0f);
            }

            int infoIndex = m_infoIndex[pos];
            item.m_InfoIndex = infoIndex;
            item.SetActive(true);
            item.UpdateItem(OnGetItemInfo(infoIndex));
            m_shownItem.Add(pos, item);
        }
    }

    BaseScrollItem GetFreeItem()
    {
        for (int i = 0; i < m_itemPool.Count; i++)
        {
            if (!m_shownItem.ContainsValue(m_itemPool[i]))
            {
                return m_itemPool[i];
            }
        }
        return null;
    }
}
