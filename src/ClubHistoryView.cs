/*
 * Shows club history entries in an NGUI scroll view by recycling a small pool of objects per
 * history type. Init creates the pools through OnCreateItemObject and measures each type;
 * InitPosition lays all entries out in idx order in m_itemPos, and OpenScroll jumps to the top or
 * bottom and binds objects to the entries in view. Four markers track the first and last shown
 * entries and their hidden neighbours; UpdateScroll, hooked to onClipMove, moves them while
 * scrolling and loads older history at the top. OnCreateItemObject, OnGetItemInfo and ClickItem
 * must be set before Init.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class ClubHistoryView : BaseMonoBehaviour
{
    /// <summary>
    /// Callback run once on each pooled object right after it is created, so the caller can
    /// configure it.
    /// </summary>
    public delegate void OnInitItem(GameObject item);

    /// <summary>
    /// Kept from Init so that objects added later by Resizing get the same setup.
    /// </summary>
    OnInitItem m_InitFunc;
    /// <summary>
    /// Looks up a history entry by its idx; all layout and marker steps read the content type
    /// through it, so it must be set before any position work.
    /// </summary>
    public Func<ulong, ClubHistoryInfo> OnGetItemInfo;
    /// <summary>
    /// Creates one new item object for a history type; called once per pooled object, so it should
    /// return a fresh instance each time.
    /// </summary>
    public Func<int, GameObject> OnCreateItemObject;
    public Action OnButtomUpdateFunc;
    public Action OnTopUpdateFunc;
    /// <summary>
    /// Copied into each ClubHistory in AddItemPool, so changing it after Init does not reach
    /// objects already pooled.
    /// </summary>
    public Action<int> ClickItem;

    [SerializeField]
    UIScrollView m_scrollView;
    SpringPanel m_scrollSprig;

    /// <summary>
    /// Added to the half extents of each measured item, on top of the padding passed to Init.
    /// </summary>
    [SerializeField]
    private float paddingX;
    [SerializeField]
    private float paddingY;
    [SerializeField]
    private int maxItem;
    [SerializeField]
    private int supplyItem;

    /// <summary>
    /// Pooled ClubHistory objects per history type; after Init each list holds maxPool_Item
    /// entries.
    /// </summary>
    private Dictionary<int, List<ClubHistory>> m_itemPool;
    /// <summary>
    /// Measured bounds and half size per type; an entry of a type missing here is never laid out or
    /// shown.
    /// </summary>
    private Dictionary<int, TypeInfo> m_typeInfo;
    /// <summary>
    /// One entry per laid-out history in display order, keyed by history idx; pos decreases going
    /// down, so index 0 is the topmost entry.
    /// </summary>
    private List<KeyValuePair<ulong, PosInfo>> m_itemPos;

    /// <summary>
    /// View height including clip softness; Resizing divides it by item heights to check whether
    /// pools are large enough.
    /// </summary>
    float m_OriViewSizeHeight;
    ViewInfo m_viewPanel;

    /// <summary>
    /// History types that get a pool; only entries of these types are laid out.
    /// </summary>
    int[] m_ItemTypes; 

    /// <summary>
    /// Hidden neighbours of the shown range: the entry just above the first shown one and just
    /// below the last; equal to the shown marker once the range reaches that end of the list.
    /// </summary>
    CheckShowItem m_nonShowTop;
    CheckShowItem m_nonShowBot;

    /// <summary>
    /// First and last entries that currently have a pooled object bound.
    /// </summary>
    CheckShowItem m_showTop;
    CheckShowItem m_showBot;
           

    enum Move
    {
        Vertical = 0,
        Horizentle,

    }

    class TypeInfo
    {
        /// <summary>
        /// _size is half the item's extent along the scroll axis plus padding; maxPool is how many
        /// objects the pool holds.
        /// </summary>
        public TypeInfo(Bounds _bound, float _size, int maxPool, int maxShow)
        {
            ItemBound = _bound;
            ItemHalfSize = _size;
            maxPool_Item = maxPool;
            maxShow_Item = maxShow;
            curPool_Index = 0;

        }

        /// <summary>
        /// Round-robin search for an inactive pooled object, starting after the one handed out
        /// last. Example with maxPool_Item 3 and cursor 2: it tries 2, then 0, then 1. If every
        /// object is active, the loop stops after maxPool_Item + 2 tries and returns the last index
        /// tried even though that object is in use. The list must hold at least maxPool_Item
        /// entries.
        /// </summary>
        public int GetIncrementIndex(List<ClubHistory> list)
        {
            int returnIndex;
            int limit = 0;
            do
            {
                returnIndex = curPool_Index++;
                if (maxPool_Item <= curPool_Index)
                {
                    curPool_Index = 0;
                }

                if (maxPool_Item < limit++)
                {
                    break;
                }
            } while (list[returnIndex].gameObject.activeInHierarchy);

            return returnIndex;
        }

        /// <summary>
        /// Called when all pooled objects are deactivated, so handing out starts again at 0.
        /// </summary>
        public void ResetCurIndex()
        {
            curPool_Index = 0;
        }

        public Bounds ItemBound;
        /// <summary>
        /// Half the item's length along the scroll axis, padding included; the full item length is
        /// twice this.
        /// </summary>
        public float ItemHalfSize;
        public int maxPool_Item;
        /// <summary>
        /// Objects needed to fill the view as computed by CreateItemPool; Resizing compares against
        /// it.
        /// </summary>
        public int maxShow_Item;

        int curPool_Index;
    }

    class ViewInfo
    {
        /// <summary>
        /// Moves the panel along the scroll axis only; the other axis is set to 0.
        /// </summary>
        public float SetViewPos
        {
            set
            {
                if ((Move)movement == Move.Vertical)
                {
                    panel.transform.localPosition = new Vector3(0f, value, 0f);
                }
                else
                {
                    panel.transform.localPosition = new Vector3(value, 0f, 0f);
                }
            }
        }

        /// <summary>
        /// Panel's current local coordinate along the scroll axis; visibility is decided by
        /// comparing entry positions against this.
        /// </summary>
        public float CurViewPos
        {
            get
            {
                float returnValue;
                if ((Move)movement == Move.Vertical)
                {
                    returnValue = panel.localPositionY;
                }
                else
                {
                    returnValue = panel.localPositionX;
                }
                return returnValue;
            }
        }

        public UIPanel panel;
        /// <summary>
        /// Length of the view along the scroll axis with clip softness removed; set only for
        /// vertical movement.
        /// </summary>
        public float size;       
        public float oriOffset;
        public Move movement;
        /// <summary>
        /// Shift of the upper scroll limit, lowered by the height of each batch of older history
        /// inserted at the top; Resizing resets it to 0.
        /// </summary>
        public float deltaViewPos;
        /// <summary>
        /// Panel position at InitScrollView; view positions of entries are measured from it.
        /// </summary>
        public float oriViewPos;
        /// <summary>
        /// Set when the first entry is laid out to its pos plus half size, so GetItemMidPos of that
        /// entry equals oriViewPos plus its half size.
        /// </summary>
        public float oriLeftTopPos;
    }

    /// <summary>
    /// Marker into m_itemPos with the content type of the entry there cached, so the matching pool
    /// can be found.
    /// </summary>
    class CheckShowItem
    {
        public int posIndex;
        public int type;
    }

    /// <summary>
    /// pos is the entry's layout offset; pool_index is the pooled object last bound to it and is
    /// meaningful only while the entry is shown.
    /// </summary>
    class PosInfo
    {
        public PosInfo(float _pos)
        {
            pos = _pos;
            pool_index = 0;
        }

        public float pos;
        public int pool_index;
    }

    public void StopDrag()
    {
        // Momentum alone stops the scroll view from springing content back inside its bounds;
        // StartDrag restores MomentumAndSpring.
        m_scrollView.dragEffect = UIScrollView.DragEffect.Momentum;
    }

    public void StartDrag()
    {
        m_scrollView.dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
    }

    public void ResetHistory()
    {
        // Clears the layout and hides pooled objects; markers and pool cursors stay as they are
        // until the next OpenScroll or ResetItemPool.
        if(m_itemPos !=null)
        {
            m_itemPos.Clear();
        }

        AllDisable();
    }

    /// <summary>
    /// Sets up all state and returns false when no type got a pool. Padding and removeWidget only
    /// affect measuring item bounds. Other methods dereference the collections created here, so
    /// this must run first.
    /// </summary>
    public bool Init(OnInitItem InitFunc = null, int _paddingX = 0, int _paddingY = 0, string removeWidget = "")
    {
        m_itemPool = new Dictionary<int, List<ClubHistory>>();
        m_typeInfo = new Dictionary<int, TypeInfo>();
        m_itemPos = new List<KeyValuePair<ulong, PosInfo>>();
        m_viewPanel = new ViewInfo();
        m_showTop = new CheckShowItem();
        m_showBot = new CheckShowItem();
        m_nonShowTop = new CheckShowItem();
        m_nonShowBot = new CheckShowItem();


        m_scrollSprig = m_scrollView.GetComponent<SpringPanel>();

        m_InitFunc = InitFunc;
        // Only Vertical counts as vertical; any other movement is treated as horizontal, for which
        // IsShow never reports an entry as shown.
        m_viewPanel.movement = (m_scrollView.movement.CompareTo(UIScrollView.Movement.Vertical) ==0) ? Move.Vertical : Move.Horizentle;

        if (supplyItem < 4)
        {
            supplyItem = 4;
        }

        m_ItemTypes = new int[]
            {
                (int)HISTORY_TYPE.TABLE_STATUS_CHANGE,
                (int)HISTORY_TYPE.TABLE_INFO_UPDATE,
                (int)HISTORY_TYPE.BLINDSTIMER_UPDATE,
                (int)HISTORY_TYPE.TABLE_PAYAD_REQUEST,
                (int)HISTORY_TYPE.REMAININGTIME_UPDATE,
                (int)HISTORY_TYPE.ENDTIME_RESERVATION,
                (int)HISTORY_TYPE.REMAININGTIME_RESERVATION,
            };

        // Must run before CreateItemPool, which sizes pools from the view size set here.
        InitScrollView();


        CreateItemPool(m_ItemTypes, InitFunc, _paddingX, _paddingY, removeWidget);

        // Fills each pool up to maxPool_Item; CreateItemPool already added one object per type.
        CreateItem(m_ItemTypes, InitFunc);

        if (m_itemPool.Count == 0)
        {
            Debug.LogError(string.Format("무한 스크롤에 아이템이 생성되지 못하였습니다."));
        }

        return m_itemPool.Count !=0;
    }

    void OnGUI()
    {
    }

    /// <summary>
    ///  창 크기가 바뀔 때 사용하는 함수
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void Resizing(float width, float height)
    {
        // Re-measures only for vertical movement, then grows pools that no longer cover the view,
        // rebuilds the layout from AccountManager.club.dicHistory and re-opens at the top or
        // bottom.
        m_viewPanel.deltaViewPos = 0f;
        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            m_viewPanel.panel.baseClipRegion = new Vector4(0f, 0f, width, height);
            m_OriViewSizeHeight = m_viewPanel.panel.GetViewSize().y;
            m_viewPanel.size = m_viewPanel.panel.GetViewSize().y - m_viewPanel.panel.clipSoftness.y;
            m_viewPanel.oriOffset = m_viewPanel.panel.clipOffset.y;
        }
       
        // 창 크기 조절이후 필요한 item 갯수를 m_ItemPool에 더해주기
        TypeInfo typeInfo;
        int needItemCount;
        for (int i = 0; i < m_ItemTypes.Length; i++)
        {
            if(m_typeInfo.TryGetValue(m_ItemTypes[i] , out typeInfo))
            {
                // Full item lengths that fit in the view, for example 1200 / (2 × 50) = 24; only
                // the excess over maxShow_Item is created.
                needItemCount = (int)(m_OriViewSizeHeight / (typeInfo.ItemHalfSize * 2f));
                if(typeInfo.maxShow_Item < needItemCount)
                {
                    CreateItem(m_ItemTypes[i], needItemCount - typeInfo.maxShow_Item , m_InitFunc);
                }
            }
        }

        InitPosition(AccountManager.club.dicHistory);
        OpenScroll();
    }



    /// <summary>
    /// Linear check against the pooled types; needs Init to have run.
    /// </summary>
    public bool IsAddHistoryType(int type)
    {
        bool isContain = false;
        for(int i = 0; i < m_ItemTypes.Length; i++)
        {
            if (m_ItemTypes[i] == type)
            {
                isContain = true;
                break;
            }
        }
        return isContain;
    }

    void InitScrollView()
    {
        m_viewPanel.panel = m_scrollView.GetComponent<UIPanel>();

        if (m_viewPanel.panel == null)
        {
            Debug.LogError("UIpanel이 없어 무한 스크롤을 생성하지 못하였습니다.");
            return;
        }

        // Each clip move of the panel calls UpdateScroll, which shows and hides entries as the
        // view moves.
        m_viewPanel.panel.onClipMove = UpdateScroll;
        m_viewPanel.deltaViewPos = 0f;
        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            m_viewPanel.oriViewPos =  m_viewPanel.panel.transform.localPosition.y;
            m_OriViewSizeHeight = m_viewPanel.panel.GetViewSize().y;
            m_viewPanel.size = m_viewPanel.panel.GetViewSize().y - m_viewPanel.panel.clipSoftness.y;
            m_viewPanel.oriOffset = m_viewPanel.panel.clipOffset.y;
        }
    }

    /// <summary>
    /// For each type, creates the first object, measures it while active, then derives its half
    /// size and pool sizes. Example with view size 600, half size 50 and supplyItem 4: needItem =
    /// 600 / 50 + 4 = 16, and the pool holds the larger of maxItem and 16. A type whose first
    /// object can't be created gets no pool.
    /// </summary>
    void CreateItemPool(int[] arrType, OnInitItem InitFunc, int _paddingX = 0, int _paddingY = 0, string removeWidget = "")
    {
        for (int i = 0; i < arrType.Length; i++)
        {
            int type = arrType[i];
            var item = OnCreateItemObject(type);

            if (item == null)
            {
                Debug.LogError(string.Format("타입 {0}을 생성하지 못하였습니다." , type));
                continue;
            }

            List<ClubHistory> itemPool = new List<ClubHistory>();

            item.SetActive(true);

            Bounds bound = NGUIMath.CalculateAbsoluteWidgetBounds(item.transform, removeWidget);            
            // extents are half sizes, so itemSize holds half width and half height with both
            // paddings added.
            Vector2 itemSize = new Vector2(bound.extents.x + paddingX + _paddingX, bound.extents.y + paddingY + _paddingY);

            item.SetActive(false);

            float reSize;
            if ((Move)m_viewPanel.movement == Move.Vertical)
            {
                reSize = itemSize.y;
            }
            else
            {
                reSize = itemSize.x;
            }

            int needItem = (int)((m_viewPanel.size / reSize)) + supplyItem;

            int maxItem = this.maxItem < needItem ? needItem : this.maxItem;

            // Dictionary.Add throws if a type appears twice in arrType.
            m_typeInfo.Add(type, new TypeInfo(bound, reSize ,maxItem, needItem));
            m_itemPool.Add(type, itemPool);

            AddItemPool(type, item);

            if (InitFunc != null)
            {
                InitFunc(item);
            }
        }
    }

    /// <summary>
    /// Adds maxPool_Item - 1 objects per type, since CreateItemPool already added one.
    /// </summary>
    void CreateItem(int[] arrType, OnInitItem InitFunc)
    {
        int type = 0;
        for (int i = 0; i < m_itemPool.Count; i++)
        {
            type = arrType[i];

            for (int j = 0; j < m_typeInfo[type].maxPool_Item - 1; j++)
            {
                GameObject item = AddItemPool(type, OnCreateItemObject(type));

                if (InitFunc != null)
                {
                    InitFunc(item);
                }
            }
        }
    }

    /// <summary>
    /// Appends count objects to a type's pool and runs m_InitFunc on each.
    /// </summary>
    void CreateItem(int type, int count, OnInitItem InifFunnc)
    {
        for (int i = 0; i < count; i++)
        {
           GameObject item = AddItemPool(type, OnCreateItemObject(type));

            if (m_InitFunc != null)
            {
                m_InitFunc(item);
            }
        }
    }

    /// <summary>
    /// Moves the object under the scroll view, makes it drag the scroll view and registers it
    /// hidden in the pool. Returns null when the object or its ClubHistory component is missing,
    /// and then nothing is added. m_itemPool must already hold a list for type.
    /// </summary>
    GameObject AddItemPool(int type, GameObject item)
    {
        if (item == null)
        {
            Debug.LogError(string.Format("infScroll을 생성할 수 없습니다."));
        }
        else
        {
            ClubHistory historyItem = item.GetComponent<ClubHistory>();
           
            if (historyItem == null)
            {
                Debug.LogError(string.Format("infScroll에 itemType에 맞는 컴포넌트가 없습니다."));
                item = null;
            }
            else
            {
                // Scroll 상속받기
                Utility.MoveChildObject(m_scrollView.transform, item.transform, false, false);
                Utility.RemoveCloneByName(item);
                // NGUI 기본 스크롤 컴포넌트 붙이기
                UIDragScrollView dragTempObj = item.AddComponent<UIDragScrollView>();
                dragTempObj.scrollView = m_scrollView;

                historyItem.ClickItem = ClickItem;
                historyItem.m_ItemType = type;

                m_itemPool[type].Add(historyItem);
                item.SetActive(false);
            }
        }

        return item;
    }

    public void InitPosition(Dictionary<ulong , ClubHistoryInfo> history)
    {
        // Rebuilds the layout from scratch; nothing is bound or shown here, so OpenScroll or a
        // similar refresh has to follow.
        m_itemPos.Clear();

        ClubHistoryInfo preHistory = null;

        var itr = history.GetEnumerator();

        List<ClubHistoryInfo> sortList = new List<ClubHistoryInfo>();

        while(itr.MoveNext())
        {
            var item = itr.Current;
            sortList.Add(item.Value);
        }

        // Ascending by idx, so the lowest idx ends up at index 0, the top of the list.
        sortList.Sort((ClubHistoryInfo a, ClubHistoryInfo b) =>
        {
            return a.idx < b.idx ? -1 : 1;
        });



        for (int i = 0; i < sortList.Count; i++)
        {
            // preHistory advances only when the entry was laid out, so an entry of an unpooled
            // type is skipped without leaving a gap.
            if (InitItemPosition(sortList[i], preHistory))
            {
                preHistory = sortList[i];
            }
        }
    }

    /// <summary>
    /// Puts the upper hidden marker one above posIndex, clamped at 0, and caches the type there.
    /// </summary>
    void SetTopCheckItem(int posIndex)
    {
        m_nonShowTop.posIndex = posIndex - 1;

        if (m_nonShowTop.posIndex < 0)
        {
            m_nonShowTop.posIndex = 0;
        }

        ClubHistoryInfo info = OnGetItemInfo(m_itemPos[m_nonShowTop.posIndex].Key);
        m_nonShowTop.type = info.contentType;
    }

    /// <summary>
    /// Puts the lower hidden marker one below posIndex, clamped to the last entry, and caches the
    /// type there.
    /// </summary>
    void SetBotCheckItem(int posIndex)
    {
        m_nonShowBot.posIndex = posIndex + 1;

        if (m_itemPos.Count <= m_nonShowBot.posIndex)
        {
            m_nonShowBot.posIndex = m_itemPos.Count - 1;
        }

        ClubHistoryInfo info = OnGetItemInfo(m_itemPos[m_nonShowBot.posIndex].Key);
        m_nonShowBot.type = info.contentType;
    }

    /// <summary>
    /// Puts a marker at posIndex + add clamped to the list and caches the type there; does nothing
    /// on an empty list.
    /// </summary>
    void SetCheckItem(CheckShowItem item, int posIndex, int add = 0)
    {
        if(m_itemPos.Count <= 0)
        {
            return;
        }

        item.posIndex = posIndex + add;

        if (item.posIndex < 0)
        {
            item.posIndex = 0;
        }
        else if(m_itemPos.Count <= item.posIndex)
        {
            item.posIndex = m_itemPos.Count - 1;
        }

        ClubHistoryInfo info = OnGetItemInfo(m_itemPos[item.posIndex].Key);
        item.type = info.contentType;
    }

    /// <summary>
    /// Steps a marker by add with clamping. On an empty list the upper clamp yields -1, so the
    /// second check resets it to 0 and returns before OnGetItemInfo is called.
    /// </summary>
    void UpdateCheckItem(CheckShowItem item, int add)
    {
        item.posIndex += add;
        
        if(item.posIndex<0)
        {
            item.posIndex = 0;
        }
        else if (m_itemPos.Count <= item.posIndex)
        {
            item.posIndex = m_itemPos.Count - 1;
        }

        if (item.posIndex < 0)
        {
            item.posIndex = 0;
            return;
        }


        ClubHistoryInfo info = OnGetItemInfo(m_itemPos[item.posIndex].Key);
        item.type = info.contentType;
    }


    /// <summary>
    /// Hides every pooled object without rewinding the pool cursors.
    /// </summary>
    void AllDisable()
    {
        var itr = m_itemPool.GetEnumerator();

        while(itr.MoveNext())
        {
            var list = itr.Current.Value;

            for (int i = 0; i < list.Count; i++)
            {
                list[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the object bound to the marker's entry, found through the pool_index stored when it
    /// was bound.
    /// </summary>
    void Disable(CheckShowItem item)
    {
        if (m_itemPool.ContainsKey(item.type))
        {
            m_itemPool[item.type][m_itemPos[item.posIndex].Value.pool_index].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes an entry present both in AccountManager.club.dicHistory and in the layout. Later
    /// entries move up by the removed entry's full length since pos decreases downward: removing an
    /// item of half size 50 adds 100 to every following pos. The dictionary entry goes too, then
    /// RemoveScollItem rebinds the view.
    /// </summary>
    public void RemoveItem(ulong idx)
    {
        ClubHistoryInfo info;
        if (!AccountManager.club.dicHistory.TryGetValue(idx, out info))
        {
            return;
        }

        int removeIndex = m_itemPos.FindIndex((KeyValuePair<ulong, PosInfo> a) => { return a.Key == info.idx; });
        if (removeIndex < 0)
        {
            return;
        }
        TypeInfo typeInfo;
        if(!m_typeInfo.TryGetValue(info.contentType, out typeInfo))
        {
            return;
        }

        m_itemPool[info.contentType][m_itemPos[removeIndex].Value.pool_index].SetActive(false);
        m_itemPos.RemoveAt(removeIndex);
        for (int i = removeIndex; i < m_itemPos.Count; i++)
        {
            m_itemPos[i].Value.pos += typeInfo.ItemHalfSize * 2;
        }

        AccountManager.club.dicHistory.Remove(idx);
        RemoveScollItem();
    }

    /// <summary>
    /// Binds pooled objects to the entries in view, scanning down from startTopindex, and resets
    /// all four markers around them; run after ResetItemPool so no object is still active. Example:
    /// entries 0 to 9 with 3 to 6 in view gives nonShowTop 2, showTop 3, showBot 6, nonShowBot 7.
    /// If the view reaches the last entry, both bottom markers point at it.
    /// </summary>
    void ResetCheckItem(int startTopindex = 0)
    {
        ClubHistoryInfo info;
        GameObject item = null;
        bool findTop = false;
        bool findBot = false;
        bool isShow = false;
        for (int i = startTopindex; i < m_itemPos.Count; i++)
        {
            if (i < 0)
            {
                continue;
            }

            info = OnGetItemInfo(m_itemPos[i].Key);

            isShow = IsShow(info.contentType, i);

            if (isShow)
            {
                item = OnUpdate(info, i);
                // Re-bound entries get no scale animation; AddNewItem turns it on for a newly
                // appended entry.
                info.SetActiveScaleAni(false);
                SetLocalPosition(item, info.contentType, i);

                if (findTop == false)
                {
                    // At index 0 there is no entry above, so both top markers point at 0.
                    SetCheckItem(m_nonShowTop, i, i - 1 < 0 ? 0 : -1);
                    SetCheckItem(m_showTop, i, 0);
                    findTop = true;
                }
            }
            else if (findTop)
            {
                SetCheckItem(m_nonShowBot, i, 0);
                SetCheckItem(m_showBot, i, i - 1 < 0 ? 0 : -1);

                findBot = true;
                break;
            }
        }

        if (findBot == false)
        {
            SetCheckItem(m_nonShowBot, m_itemPos.Count - 1 , 0);
            SetCheckItem(m_showBot, m_itemPos.Count - 1, 0);
        }
    }

    /// <summary>
    /// Deactivates every pooled object and rewinds each type's cursor, so the next bindings start
    /// at index 0 of each pool.
    /// </summary>
    void ResetItemPool()
    {
        var itr = m_typeInfo.GetEnumerator();
        while (itr.MoveNext())
        {
            itr.Current.Value.ResetCurIndex();
            

            for (int i = 0; i < m_itemPool[itr.Current.Key].Count; i++)
            {
                m_itemPool[itr.Current.Key][i].SetActive(false);
            }
        }

    }

    /// <summary>
    /// Zeros all four markers before the view is moved to the top or bottom.
    /// </summary>
    void ResetTopBotItem()
    {
        m_showBot.type = 0;
        m_showBot.posIndex = 0;
        m_showTop.type = 0;
        m_showTop.posIndex = 0;

        m_nonShowBot.type = 0;
        m_nonShowBot.posIndex = 0;
        m_nonShowTop.type = 0;
        m_nonShowTop.posIndex = 0;
    }

    /// <summary>
    /// Aligns the top edge of the entry at posIndex with the top of the view: the view position
    /// becomes GetItemMidPos minus half size, and clipOffset is set to its distance from
    /// oriViewPos, so position and clipOffset move as a pair.
    /// </summary>
    void SetTopPos(int posIndex)
    {
        ClubHistoryInfo info;
        float historySize = 0f;
        info = OnGetItemInfo(m_itemPos[posIndex].Key);

        historySize = m_typeInfo[info.contentType].ItemHalfSize;

        var oriItemStartPos = GetItemMidPos(posIndex) - historySize;
        float newOffset = (m_viewPanel.oriViewPos - oriItemStartPos);
        m_viewPanel.SetViewPos = m_viewPanel.oriViewPos - newOffset;

        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            m_viewPanel.panel.clipOffset = new Vector2(0f, newOffset);
        }
        else
        {
            m_viewPanel.panel.clipOffset = new Vector2(newOffset, 0f);
        }
    }

    /// <summary>
    /// Aligns the entry's bottom edge with the bottom of the view: the view position becomes mid +
    /// half size - size. Example: a bottom edge at oriViewPos + 1000 with size 600 puts the view at
    /// oriViewPos + 400.
    /// </summary>
    void SetBotPos(int posIndex)
    {
        ClubHistoryInfo info;
        float historySize = 0f;
        info = OnGetItemInfo(m_itemPos[posIndex].Key);

        historySize = m_typeInfo[info.contentType].ItemHalfSize;

        var oriItemStartPos = GetItemMidPos(posIndex) + historySize;
        float newOffset = (m_viewPanel.oriViewPos - oriItemStartPos)+ m_viewPanel.size;
        m_viewPanel.SetViewPos = m_viewPanel.oriViewPos - newOffset;

        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            m_viewPanel.panel.clipOffset = new Vector2(0f, newOffset);
        }
        else
        {
            m_viewPanel.panel.clipOffset = new Vector2(newOffset, 0f);
        }
    }

    /// <summary>
    /// Shifts the view by one full item of the given type and moves clipOffset the opposite way by
    /// the same amount.
    /// </summary>
    void MoveScroll(int type)
    {
        var moveDistance = m_typeInfo[type].ItemHalfSize * 2;
        m_viewPanel.SetViewPos = m_viewPanel.CurViewPos + moveDistance;

        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            m_viewPanel.panel.clipOffset += new Vector2(0f, -moveDistance);
        }
        else
        {
            m_viewPanel.panel.clipOffset += new Vector2(-moveDistance, 0f);
        }
    }

    public void UpdateItem(ClubHistoryInfo info , ushort changeType)
    {
        // Only an entry in view is refreshed; off-screen entries get current data when they are
        // bound later.
        int findIndex = m_itemPos.FindIndex((KeyValuePair<ulong, PosInfo> a) => { return a.Key == info.idx; });
        if(findIndex < 0)
        {
            return;
        }

        if (IsShow(info.contentType , findIndex))
        {
            m_itemPool[info.contentType][m_itemPos[findIndex].Value.pool_index].UpdateItem(info);
        }
    }

    public void InsertTopItem(ClubHistoryInfo info)
    {

        // Entries with contentType 3 are never inserted at the top.
        if (info.contentType == 3)
        {
            return;
        }

        ClubHistoryInfo preInfo = null;

        // Needs an existing first entry to stack the new one above it.
        if(m_itemPos.Count == 0)
        {
            return;
        }
        preInfo = OnGetItemInfo(m_itemPos[0].Key);

        SetItemTopPosition(info, preInfo);
    }

    /// <summary>
    /// Appends an entry at the bottom, or rebuilds from dicHistory if nothing is laid out yet, and
    /// shows it with the scale animation if it falls inside the view.
    /// </summary>
    public void AddNewItem(Dictionary<ulong , ClubHistoryInfo> dicHistory , ClubHistoryInfo info)
    {
        if(info.contentType == 3)
        {
            return;
        }

        int posIndex = 0;


        ClubHistoryInfo prevInfo = null;
        if (0 < m_itemPos.Count)
        {
            posIndex = m_itemPos.Count - 1;
            prevInfo = OnGetItemInfo(m_itemPos[posIndex].Key);

            InitItemPosition(info, prevInfo);
        }
        else
        {
            InitPosition(dicHistory);
        }

        // After a successful append or a rebuild of several entries, posIndex moves to the last
        // entry; a failed append leaves it on the previous last one.
        if (posIndex + 1 < m_itemPos.Count)
        {
            posIndex = m_itemPos.Count - 1;
        }
        
        info.SetActiveScaleAni(true);

        if (IsShow(info.contentType, posIndex))
        {
            OnUpdateAndSetPosition(info.idx, posIndex);

            // The new entry becomes the last shown; nonShowBot clamps back onto it, so the bottom
            // markers meet at the list end.
            SetCheckItem(m_showBot, posIndex, 0);
            SetCheckItem(m_nonShowBot, posIndex + 1, 0);
        }
        else if (m_showBot.posIndex == m_nonShowBot.posIndex)
        {
            // If the bottom markers had met at the old end, nonShowBot moves onto the new entry so
            // UpdateScroll shows it once it scrolls into view.
            SetCheckItem(m_nonShowBot, posIndex + 1, 0);
        }
    }

    public float GetPositionY(ulong history_idx)
    {
        // World y of the object showing the entry, or -1 if the entry is not laid out or not
        // currently shown.
        float posY = -1;

        int index = m_itemPos.FindIndex((KeyValuePair<ulong, PosInfo> a) => { return a.Key == history_idx; });
        if (0 <= index)
        {
            var clubHis = OnGetItemInfo(history_idx);
            var historyItem = m_itemPool[clubHis.contentType][m_itemPos[index].Value.pool_index];
            if (historyItem.gameObject.activeInHierarchy)
            {
                posY = historyItem.gameObject.transform.position.y;
            }
        }
        return posY;
    }

    public void OpenScroll()
    {
        // The order matters: ResetCheckItem tests visibility against the position SetTopOrBotPos
        // has just set, on a pool ResetItemPool has just freed.
        m_scrollView.DisableSpring();
        SetTopOrBotPos();
        ResetItemPool();
        ResetCheckItem(0);
        
    }

    public void FocusRecentItem()
    {
        // Same as OpenScroll but skipped while the user is dragging.
        if(m_scrollView.isDragging)
        {
            return;
        }

        m_scrollView.DisableSpring();
        SetTopOrBotPos();
        ResetItemPool();
        ResetCheckItem(0);
    }

    void RemoveScollItem()
    {
        // Skipped while dragging. Re-jumps only when the bottom markers had met, that is when the
        // view had reached the last entry; otherwise rebinds at the current position.
        if(m_scrollView.isDragging)
        {
            return;
        }

        m_scrollView.DisableSpring();
        if (m_showBot.posIndex == m_nonShowBot.posIndex)
        {
            SetTopOrBotPos();
        }
        ResetItemPool();
        ResetCheckItem(0);
    }

    /// <summary>
    /// 무한 스크롤을 최신 내역 위주로 보여줄지, 혹은 오래된 내역 위주로 보여줄지 결정해주는 함수 
    /// </summary>
    void SetTopOrBotPos()
    {
        // Focuses the top when there are fewer than 13 history entries and their total length fits
        // in the view; otherwise the last entry is aligned with the bottom.
        if(m_itemPos.Count == 0)
        {
            return;
        }

        int historyCount = AccountManager.GetHistoryCount();

        int focusItemIndex = 0;

        bool focusTop = false;

        if (historyCount < 13)
        {
            focusTop = IsFocusTop();
        }

        ResetTopBotItem();

        if (focusTop)
        {
            SetTopPos(focusItemIndex);
        }
        else
        {
            focusItemIndex = m_itemPos.Count - 1;
            SetBotPos(focusItemIndex);
        }
    }

    void RemoveItemPos(ClubHistoryInfo info, int startIndex)
    {
    }

    /// <summary>
    /// Binds a pooled object to the entry and positions it; nothing happens if OnGetItemInfo
    /// returns null.
    /// </summary>
    void OnUpdateAndSetPosition(ulong historyIdx, int posindex)
    {
        ClubHistoryInfo history = OnGetItemInfo(historyIdx);
        if(history == null)
        {
            return;
        }

        GameObject item = OnUpdate(history, posindex);
        SetLocalPosition(item, history.contentType, posindex);
    }

    /// <summary>
    /// Takes a free object from the entry's type pool, fills it and records its pool index in
    /// m_itemPos so Disable and UpdateItem can find it later. Returns null for a null info.
    /// </summary>
    GameObject OnUpdate(ClubHistoryInfo info, int posindex)
    {
        GameObject item = null;

        int incrementIndex = 0;
        if(info == null)
        {
            return item;
        }
        incrementIndex = m_typeInfo[info.contentType].GetIncrementIndex(m_itemPool[info.contentType]);
        //클럽 히스토리의 내용을 업데이트
        m_itemPool[info.contentType][incrementIndex].UpdateItem(info);
        //히스토리 아이템의 포지션 정보를 업데이트
        m_itemPos[posindex].Value.pool_index = incrementIndex;

        item = m_itemPool[info.contentType][incrementIndex].gameObject;
        return item;
    }

    /// <summary>
    /// Appends a layout entry below prehistory, which must be the entry currently last in
    /// m_itemPos. Returns false and adds nothing for a type without a pool.
    /// </summary>
    bool InitItemPosition(ClubHistoryInfo info, ClubHistoryInfo prehistory)
    {
        bool returnValue = false;
        float pos = 0f;
        float midPos;
        int preMidPosIndex = m_itemPos.Count - 1;
        
        TypeInfo typeInfo;


        if (m_typeInfo.TryGetValue(info.contentType , out typeInfo) == false)
        {
            return returnValue;
        }
        if(m_typeInfo.Count == 0)
        {
            return returnValue;
        }

        if (prehistory == null)
        {
            if ((Move)m_viewPanel.movement == Move.Vertical)
            {
                midPos = typeInfo.ItemBound.center.y;
            }
            else
            {
                midPos = typeInfo.ItemBound.center.x;
            }

            // Puts the first entry's top edge at half the view size: local position = centre + pos
            // = (size - full length) / 2. Example: size 600, half size 50, bound centre 0 gives
            // pos 250 and oriLeftTopPos 300.
            pos = ((m_viewPanel.size - (typeInfo.ItemHalfSize * 2)) / 2) - midPos;

            if (m_typeInfo.ContainsKey(info.contentType))
            {
                m_viewPanel.oriLeftTopPos = pos + typeInfo.ItemHalfSize;
                m_itemPos.Add(new KeyValuePair<ulong, PosInfo>(info.idx, new PosInfo(pos)));
            }
            returnValue = true;
        }
        else
        {
            // Stacks below the previous entry: previous pos minus both half sizes. Example:
            // previous pos 250 with both halves 50 gives 150.
            pos = m_itemPos[preMidPosIndex].Value.pos - m_typeInfo[prehistory.contentType].ItemHalfSize - m_typeInfo[info.contentType].ItemHalfSize;

            m_itemPos.Add(new KeyValuePair<ulong, PosInfo>(info.idx, new PosInfo(pos)));
            returnValue = true;
        }

        return returnValue;
    }

    /// <summary>
    /// Inserts above the current first entry without changing other pos values; every existing
    /// index shifts by one, so markers and bindings must be rebuilt afterwards, as LoadPreHistory
    /// does.
    /// </summary>
    bool SetItemTopPosition(ClubHistoryInfo info, ClubHistoryInfo prehistory)
    {
        bool returnValue = false;
        float pos = 0f;
        int preFirstMidPosIndex = 0;

        if (m_typeInfo.ContainsKey(info.contentType))
        {
            pos = m_itemPos[preFirstMidPosIndex].Value.pos + m_typeInfo[prehistory.contentType].ItemHalfSize + m_typeInfo[info.contentType].ItemHalfSize;
            m_itemPos.Insert(0, new KeyValuePair<ulong, PosInfo>(info.idx, new PosInfo(pos)));
            returnValue = true;
        }

        return returnValue;
    }

    /// <summary>
    /// Places the object at its bound centre plus the layout pos along the scroll axis, then
    /// activates it, which also marks its pool slot as taken for GetIncrementIndex.
    /// </summary>
    void SetLocalPosition(GameObject item, int type, int posindex)
    {
        if(item == null)
        {
            return;
        }

        if ((Move)m_viewPanel.movement == Move.Vertical)
        {
            item.transform.localPosition = new Vector3(0f, m_typeInfo[type].ItemBound.center.y + m_itemPos[posindex].Value.pos, 0f);

        }
        else
        {
            item.transform.localPosition = new Vector3(m_typeInfo[type].ItemBound.center.x + m_itemPos[posindex].Value.pos, 0f, 0f);
        }

        item.SetActive(true);
    }

    /// <summary>
    /// False for a marker whose cached type has no pool.
    /// </summary>
    bool IsShow(CheckShowItem item)
    {
        bool isshow = false;

        if(m_typeInfo.ContainsKey(item.type))
        {
            isshow = IsShow(item.type, item.posIndex);
        }

        return isshow;
    }

    /// <summary>
    /// Vertical only. An entry counts as shown when it overlaps the range from CurViewPos - 400 to
    /// CurViewPos + size + 400. Example: CurViewPos 0 and size 600: an entry whose top is at 900 is
    /// shown, one whose top is at 1000 is not.
    /// </summary>
    bool IsShow(int type, int posindex)
    {
        bool isshow = false;
        if ((Move)m_viewPanel.movement == Move.Vertical)            //vertical movement
        {
            float midPos = GetItemMidPos(posindex);

            float topItemPos = midPos - m_typeInfo[type].ItemHalfSize;
            float botItemPos = midPos + m_typeInfo[type].ItemHalfSize;

            if (m_viewPanel.CurViewPos - 400 < botItemPos && topItemPos - m_viewPanel.size < m_viewPanel.CurViewPos + 400)
            {
                isshow = true;
            }
        }

        return isshow;
    }

    /// <summary>
    /// Converts a layout pos to a view position, oriViewPos + oriLeftTopPos - pos, so entries
    /// further down get larger values; out of range gives 0.
    /// </summary>
    float GetItemMidPos(int index)
    {
        if(index < m_itemPos.Count)
        {
            return m_viewPanel.oriViewPos + m_viewPanel.oriLeftTopPos - m_itemPos[index].Value.pos;
        }

        return 0f;
    }

    /// <summary>
    /// For each edge: when the hidden neighbour comes into view it is bound and both markers step
    /// outward; when the shown edge entry leaves the view it is hidden and both step inward. When
    /// the two markers at an edge have met, that end of the list is reached: at the top older
    /// history may be loaded, and the edge entry is only hidden once out of view.
    /// </summary>
    void UpdateScroll(UIPanel panel)
    {
        if (m_itemPos.Count <= 0)
            return;

        // up  //top
        if(m_nonShowTop.posIndex != m_showTop.posIndex)      // top 검사에 top 밖도 검사한다.
        {
            if (IsShow(m_nonShowTop))
            {
                if(m_showTop.posIndex != m_nonShowTop.posIndex)
                {
                    OnUpdateAndSetPosition(m_itemPos[m_nonShowTop.posIndex].Key, m_nonShowTop.posIndex);
                }
                UpdateCheckItem(m_nonShowTop, -1);
                UpdateCheckItem(m_showTop, -1);
            }
            else if (IsShow(m_showTop) == false)
            {
                Disable(m_showTop);
                UpdateCheckItem(m_nonShowTop, 1);
                UpdateCheckItem(m_showTop, 1);
            }

        }
        else
        {
            ScreenUpLock();
            if (IsShow(m_showTop) == false)
            {
                Disable(m_showTop);                
                UpdateCheckItem(m_showTop, 1);
            }
        }  

        // down // bot
        if (m_nonShowBot.posIndex != m_showBot.posIndex)         // top 검사에 bot 밖도 검사한다.
        {
            if (IsShow(m_nonShowBot))
            {
                if (m_showBot.posIndex != m_nonShowBot.posIndex)
                {
                    OnUpdateAndSetPosition(m_itemPos[m_nonShowBot.posIndex].Key, m_nonShowBot.posIndex);
                }
                UpdateCheckItem(m_nonShowBot, 1);
                UpdateCheckItem(m_showBot, 1);
            }
            else if (IsShow(m_showBot) == false)
            {
                Disable(m_showBot);
                UpdateCheckItem(m_nonShowBot, -1);
                UpdateCheckItem(m_showBot, -1);
            }
        }
        else
        {
            ScreenDownLock();
            if (IsShow(m_showBot) == false)
            {
                Disable(m_showBot);
                UpdateCheckItem(m_showBot, -1);
            }
        }        
    }

    void ScreenUpLock()
    {
        // Upper limit of the view, oriViewPos - size / 2 + deltaViewPos. A view position below it
        // loads the next older history file and puts the view back at the limit.
        float topPos = m_viewPanel.oriViewPos + m_viewPanel.deltaViewPos - m_viewPanel.size / 2;

        if (m_viewPanel.CurViewPos < topPos)
        {            
            LoadPreHistory();
            m_viewPanel.SetViewPos = topPos;
            m_viewPanel.panel.clipOffset = new Vector3(0f, m_viewPanel.oriViewPos - topPos, 0f);
        }
    }

    void ScreenDownLock()
    {
     
        int botPosIndex = m_itemPos.Count - 1;
        float botPos = -m_itemPos[botPosIndex].Value.pos;
    }

    /// <summary>
    /// Loads the file after curLocalHistoryIndex and inserts its entries above the first one, last
    /// to first so the file's order is kept. The index advances only when the file yields entries.
    /// deltaViewPos drops by their total length so the upper limit follows the new content; the
    /// pool and markers are rebuilt whenever a file exists.
    /// </summary>
    void LoadPreHistory()
    {
        List<int> LocalHistoryFile = AccountManager.club.ListLocalHistoryFile;
        int curIndex = AccountManager.club.curLocalHistoryIndex + 1;

        List<ClubHistoryInfo> loadHistory = null;
        TypeInfo typeInfo = null;

        if (curIndex < LocalHistoryFile.Count)
        {
            float sumAddPos = 0f;

            loadHistory = AccountManager.LoadHistoryFile(LocalHistoryFile[curIndex]);
            if (loadHistory != null && 0 < loadHistory.Count)
            {
                AccountManager.AddDicHistory(loadHistory);

                for (int i = loadHistory.Count - 1; 0 <= i; i--)
                {
                    InsertTopItem(loadHistory[i]);

                    if (m_typeInfo.TryGetValue(loadHistory[i].contentType, out typeInfo))
                    {
                        sumAddPos += typeInfo.ItemHalfSize;
                    }
                }

                AccountManager.club.curLocalHistoryIndex++;
            }

            ResetItemPool();
            ResetCheckItem(0);
            m_viewPanel.deltaViewPos -= (sumAddPos * 2);
        }
        else
        {
            Debug.Log("더 이상 가져올 히스토리가 없다.");
        }
    }

    /// <summary>
    /// Sums the full lengths of entries with a pooled type and returns false as soon as the sum
    /// exceeds the view size.
    /// </summary>
    bool IsFocusTop()
    {
        var dicHistory = AccountManager.GetDicHistory();
        bool isFocusTop = true;
        float historySize = 0f;

        TypeInfo typeInfo = null;

        var itr = dicHistory.GetEnumerator();
        while (itr.MoveNext())
        {
            if (m_typeInfo.TryGetValue(itr.Current.Value.contentType, out typeInfo))
            {
                historySize += typeInfo.ItemHalfSize * 2;
            }

            if (historySize > m_viewPanel.size)
            {
                isFocusTop = false;
                break;
            }
        }
        return isFocusTop;
    }
}
