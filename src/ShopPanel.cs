/*
 * Builds and lays out a scrolling shop from pooled item objects. Awake makes a child container,
 * and Create instantiates fixed-size pools of titles, cookie, oven, gold and jewel slots, all
 * starting inactive. ShowPanel then fills them through UpdateItemInfo. SetShopItem places one item
 * per display_order bucket on a three-column grid and returns a Y below the last row, so each
 * section starts where the previous one ended, and those positions feed m_GoodsPosY for
 * MoveScrollView. Static commands let other code re-run the layout on the registered panel, and a
 * coroutine shows the countdown to the next shop refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShopPanel : BasePanel
{   
    // 일반 UI
    #region inspector
    [SerializeField]
    UIScrollView m_ShopScrollView = null;
    
    [SerializeField]
    UILabel m_refreshTimeLabel = null;
    [SerializeField]
    UILabel m_refreshADCountLabel = null;
    
    [SerializeField]
    UILabel m_refreshJewelCountLabel = null;
    
    [SerializeField]
    UILabel m_refreshJewelPriceCountLabel = null;

    [SerializeField]
    GameObject m_refreshADBtn = null;
    
    [SerializeField]
    GameObject m_refreshJewelBtn = null;

    [SerializeField]
    ShopEvent m_ShopEvent = null;
    
    [SerializeField]
    GameObject m_Cookie_bg;
    
    [SerializeField]
    GameObject m_ShopEventObj;
    #endregion

    // 상점 레이아웃 포지션
    #region ShopLayoutPos
    const float m_mutiple_move  = -3.5f;
    const float m_add_move      = -4f;
    const float m_ShopEventSize = -600f;

    #endregion

    // object
    #region instantiate_object
    List<ShopCharItem> m_CharList = null;
    List<ShopOvenItem> m_EventList =null;
    List<ShopOvenItem> m_OvenList = null;
    List<ShopGoodsItem> m_JewelList = null;
    List<ShopGoodsItem> m_GoldList = null;
    List<ShopTitle> m_TitleList = null;
    /// <summary>
    /// Second set of cookie slots that holds the previous cookies while RefreshCookie slides them
    /// out.
    /// </summary>
    List<ShopCharItem> m_PreCharList = null;
    /// <summary>
    /// Container created in Awake; the oven, gold and jewel slots are parented under it, and
    /// MoveScrollView offsets by its local position.
    /// </summary>
    Transform m_SubChild;
    #endregion

    /// <summary>
    /// Replaced in Create with two entries indexed by ShopPos: [0] is the Y where the jewel section
    /// starts and [1] is where the gold section starts.
    /// </summary>
    [SerializeField]
    float[] m_GoodsPosY;

    /// <summary>
    /// Next free entry in m_TitleList; reset to 0 on every full layout so the pooled titles are
    /// reused.
    /// </summary>
    int m_TitleIdx;

    /// <summary>
    /// Values are used as indices into m_GoodsPosY.
    /// </summary>
    public enum ShopPos
    {
        jewel,
        coin
    }

    /// <summary>
    /// Re-lays out the shop with the cookie slide transition and refreshes the counters, but only
    /// when the panel exists and is active in the hierarchy.
    /// </summary>
    static public void RefreshShopItemListCommand()
    {
        var panel = SingletonObject<UIManager>.Instance.GetPanel<ShopPanel>(UIKey.ShopPanel);
        if(panel)
        {
            if (false == panel.gameObject.activeInHierarchy)
                return ;

            panel.UpdateAdCount();
            panel.UpdateItemInfo();
        }
    }

	/// <summary>
	/// Unlike the other commands, runs even when the panel is inactive; UpdateItemInfo defaults to
	/// the cookie transition.
	/// </summary>
	static public void UpdateCookieListCommand()
	{
        var panel = SingletonObject<UIManager>.Instance.GetPanel<ShopPanel>(UIKey.ShopPanel);
        if(panel)
        {
        	panel.UpdateItemInfo();
        }

	}


    /// <summary>
    /// Uses the same active check as RefreshShopItemListCommand; isRefresh chooses between the
    /// cookie transition and a full layout.
    /// </summary>
    static public void RefreshShopEventCommand(bool isRefresh = true)
    {
        ShopPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ShopPanel>(UIKey.ShopPanel);
        if(panel)
        {
            if(false == panel.gameObject.activeInHierarchy)
                return ;
            else
            {
                panel.UpdateItemInfo(isRefresh);
            }
        }
    }

    /// <summary>
    /// Forwards to the static update command of baseShopItem for both cookie shop data and regular
    /// shop data.
    /// </summary>
    static public void UpdateBuyItemListCommand()
    {
        baseShopItem<UserCookieShop>.UpdateShopItemCommand();
        baseShopItem<shopinfo>.UpdateShopItemCommand();
    }

    void Awake()
    {
        // Created before Create runs, so the oven, gold and jewel pools can be parented to it.
        m_SubChild = new GameObject("move_child").transform;
        Utility.MoveChildObject(m_ShopScrollView.transform, m_SubChild, true, true);
        UIEventListener.OnClickEvent(m_refreshADBtn,        pressADBtn);
        UIEventListener.OnClickEvent(m_refreshJewelBtn,     pressJewelBtn);
        UIEventListener.OnClickEvent(m_ShopEvent.gameObject, pressShopEventBtn);

        // 오브젝트 생성
        Create();
    }
    #region Create
    void Create()
    {
        Transform parent = m_ShopScrollView.transform;

        // Titles get no UIDragScrollView; every other pool does, so dragging on those items
        // scrolls the shop.
        CreateShopItem<ShopTitle>   (ref m_TitleList, "shop_title", 4, parent, false);


        // 상단 배열 ( 쿠키 1, 쿠키 2)
        CreateShopItem<ShopCharItem>    (ref m_CharList, "list_cha", 3, parent, true);
        
        // 이벤트
        CreateShopItem<ShopOvenItem>    (ref m_EventList, "list_oven", 6, parent, true);

        // 하단 배열 ( 오븐)
        CreateShopItem<ShopOvenItem>    (ref m_OvenList, "list_oven", 3, m_SubChild, true);
        
        // 하단 배열 (골드)
        CreateShopItem<ShopGoodsItem>   (ref m_GoldList, "list_goods", 6, m_SubChild, true);

        // 하단 배열 (보석)
        CreateShopItem<ShopGoodsItem>   (ref m_JewelList, "list_goods", 6, m_SubChild, true);
        
        // 쿠키 전환효과용
        CreateShopItem<ShopCharItem>    (ref m_PreCharList, "list_cha", 3, parent, true);

        // Overwrites any serialized values; UpdateItemInfo fills the entries.
        m_GoodsPosY = new float[2];


    }

    void Start()
    {
        m_refreshJewelPriceCountLabel.text = StaticData.shop_config_cshop_refresh_jewel_price.ToString();
    }

    /// <summary>
    /// Fills list with up to count components of type T. A null instantiation is skipped entirely,
    /// while an object lacking T is still parented and deactivated but not added, so the list can
    /// be shorter than count.
    /// </summary>
    private void CreateShopItem<T>(ref List<T> list, string item_name, int count, Transform parent, bool isAddDrag = true)
    {
        list = new List<T>();
        for (int i = 0; i < count; i++)
        {
            var go = SingletonObject<UIManager>.Instance.InstantiateItem(item_name);
            if (null == go)
                continue;
            var temp = go.GetComponent<T>();
            if (null != temp)
                list.Add(temp);
            
            if (isAddDrag)
            {
                var addComponent = go.AddComponent<UIDragScrollView>();
                addComponent.scrollView = m_ShopScrollView;
            }

            // add order by parent
            go.transform.parent = parent;

            // Slots stay hidden until SetShopItem activates them.
            go.SetActive(false);
        }
    }
    #endregion

    #region show_panel
    public override void ShowPanel(Action action)
    {
        base.ShowPanel(action);

        // Points the background panel's drag area at this scroll view, so drags outside the list
        // also scroll the shop.
        var bg_panel = SingletonObject<UIManager>.Instance.GetPanel(UIKey.BGPanel);
        if(bg_panel)
        {
            var drag_scrollview = bg_panel.GetComponentInChildren<UIDragScrollView>();
            if(drag_scrollview)
            {
                drag_scrollview.scrollView = m_ShopScrollView;
            }
        }

        // 광고 버튼
        m_refreshADBtn.SetActive(StaticData.shop_config_cshop_refresh_ads_active);
        m_ShopScrollView.ResetPosition();

        UpdateAdCount();
        // false gives a full layout of every section; the cookie transition is used only by the
        // refresh commands.
        UpdateItemInfo(false);
        StartCoroutine(UpdateRefreshTIme());

        // 정산
        Singleton<NetworkManager>.Instance.ConfirmShippingProduct(SingletonObject<AlvaraManager>.Instance.m_AlvaraUserId);
    }
    #endregion

    #region UpdateItemInfo
    /// <summary>
    /// With isRefreshCookie true, only the cookie row is redrawn through RefreshCookie. Otherwise
    /// every section is laid out top to bottom, and each SetShopItem result becomes the start Y of
    /// the next section.
    /// </summary>
    public void UpdateItemInfo(bool isRefreshCookie = true)
    {
        float position_Y = 0;
        m_Cookie_bg.transform.localPosition = new Vector3(0, -50 + position_Y, 0);
        Vector3 startPos = new Vector3(-230, -95 + position_Y);
        ShopGroup group_type = ShopGroup.Oven;
        var dataManager = Singleton<DataManager>.Instance;

        if (isRefreshCookie)
        {
            startPos.y = RefreshCookie();
        }
        else
        {
        HidePreCookie();
            startPos.y = SetShopItem<ShopCharItem, UserCookieShop>(m_CharList, AccountManager.shop_cookie_list, startPos, true);
            for (int i = 0; i < m_TitleList.Count; ++i)
            {
                m_TitleList[i].SetActive(false);
            }
            m_TitleIdx = 0;
            // group_type++ passes the current value and then advances it, so the three calls
            // request consecutive ShopGroup values starting at Oven. Each assignment stores the Y
            // where the following section begins.
            m_GoodsPosY[0] = startPos.y = SetShopItem<ShopOvenItem, shopinfo>(m_OvenList, dataManager.GetShopGroupData(group_type++), startPos, false, Singleton<DataManager>.Instance.GetLanguage("cookie_oven"), Singleton<DataManager>.Instance.GetLanguage("purchase_desc"));
            m_GoodsPosY[1] = startPos.y = SetShopItem<ShopGoodsItem, shopinfo>(m_JewelList, dataManager.GetShopGroupData(group_type++), startPos, false, Singleton<DataManager>.Instance.GetLanguage("jewelry"));
            startPos.y = SetShopItem<ShopGoodsItem, shopinfo>(m_GoldList, dataManager.GetShopGroupData(group_type++), startPos, false, Singleton<DataManager>.Instance.GetLanguage("gold"));
        }
    }

    /// <summary>
    /// Lays out the previous cookies, read from m_CharList before it is overwritten, at x -230 and
    /// the new list 860 units to the right at x 630. It then tweens both rows 860 left over 0.5 s,
    /// so the old row leaves and the new row lands where the old one was. m_CharList must have at
    /// least as many entries as m_PreCharList.
    /// </summary>
    float RefreshCookie()
    {
        float position_Y = 0;
        Vector3 startPos = new Vector3(-230, -95 + position_Y);
        Vector3 endPos = new Vector3(630, -95 + position_Y);

        List<UserCookieShop> pre = new List<UserCookieShop>();
        for (int i = 0; i < m_PreCharList.Count; ++i)
        {
            m_PreCharList[i].SetActive(true);
            pre.Add(m_CharList[i].GetInfo);
        }

        SetShopItem<ShopCharItem, UserCookieShop>(m_PreCharList, pre, startPos, true);
        var result = SetShopItem<ShopCharItem, UserCookieShop>(m_CharList, AccountManager.shop_cookie_list, endPos, true);

        for (int i = 0; i < m_PreCharList.Count; ++i)
        {
            Vector2 sp = m_PreCharList[i].transform.localPosition + new Vector3(-860, 0);
            Vector2 ep = m_CharList[i].transform.localPosition + new Vector3(-860, 0);
            var tp = TweenPosition.Begin(m_PreCharList[i].gameObject, 0.5f, sp);
            var tp2 = TweenPosition.Begin(m_CharList[i].gameObject, 0.5f, ep);
            tp.method = UITweener.Method.BounceIn;
            tp2.method = UITweener.Method.BounceIn;
        }
        return result;
    }

    /// <summary>
    /// Moves go 860 units left at 2000 units per second, which takes about 0.43 s, then snaps it to
    /// the exact end position.
    /// </summary>
    IEnumerator MoveItem(GameObject go)
    {
        float speed = 2000;
        Vector2 startPos = go.transform.localPosition;
        Vector2 endPos = startPos + new Vector2(-860, 0);

        float startTime = Time.time;
        float movedTime = Vector2.Distance(startPos, endPos) / speed;

        while (Time.time - startTime < movedTime)
        {
            go.transform.localPosition = Vector2.Lerp(startPos, endPos, (Time.time - startTime) / movedTime);
            yield return null;
        }
        go.transform.localPosition = endPos;
    }

    void HidePreCookie()
    {
        for (int i = 0; i < m_PreCharList.Count; ++i)
        {
            m_PreCharList[i].SetActive(false);
        }
    }

    // 2016-05-27 사용하는 이미지만 data에 입력되었기 때문에 자동 설정으로 변경.
    float SetShopItem<T, U>(List<T> obj_list, List<U> shopinfo_list, Vector3 startPos, bool isInclude_child, string title_text = null, string sub_title_text = null) where T : baseShopItem<U> where U : shopinfo
    {
        float reture_y = startPos.y;
        bool pass = false;

        // Items are bucketed by display_order. Only the lowest-priority item of each bucket is
        // shown, and only buckets below obj_list.Count are considered.
        List<List<U>> showOrderList = new List<List<U>>();

        // Runs shopinfo_list.Count times, but ChckItemSellTime can consume several entries per
        // call, so later calls return null once show_count passes the end.
        for (int i = 0, show_count = 0; i < shopinfo_list.Count; ++i)
        {
            U info = ChckItemSellTime(shopinfo_list, ref show_count, isInclude_child);
            if (null == info)
                continue;
            
            // Grows the bucket list up to display_order even when the item is then dropped because
            // show_option is false.
            for (int j = showOrderList.Count; j < info.display_order + 1; ++j)
            {
                showOrderList.Add(new List<U>());
            }
            if (info.show_option)
            {
                showOrderList[info.display_order].Add(info);
            }
        }
        for (int i = 0; i < showOrderList.Count; ++i)
        {
            showOrderList[i].Sort((a, b) => a.priority.CompareTo(b.priority));            
        }
        // cnt walks display_order buckets while i counts filled slots; slots past the filled
        // count are hidden after the loop.
        int shown = 0;
        for (int cnt = 0, i = 0; cnt < obj_list.Count; ++cnt)
        {
            if (cnt >= showOrderList.Count)
            {
                obj_list[cnt].SetActive(false);
                continue;
            }
            else if(showOrderList[cnt].Count == 0)
            {
                continue;
            }
            var info = showOrderList[cnt][0];
            if (null == info)
                continue;
            pass = true;

            obj_list[i].SetActive(true);
            obj_list[i].SetInfo(info);

            // Three columns 230 apart and rows 320 apart: slot i=4 gets x+230 and y-320.
            obj_list[i].localPositionX = startPos.x + i % 3 * 230;
            obj_list[i].localPositionY = reture_y = startPos.y - Mathf.Floor(i / 3) * 320;

            // The section title goes with the first filled slot, 200 above it or 250 above when
            // there is a subtitle, and is reparented alongside it.
            if (i == 0 && null != title_text)
            {
                var title = m_TitleList[m_TitleIdx++];
                title.SetText(title_text, sub_title_text);
                title.localPosition = Vector3.up * (reture_y + (sub_title_text == null ? 200 : 250));
                title.Parent = obj_list[i].Parent;
                title.SetActive(true);
            }
            shown = ++i;
        }
        // Hides slots past the filled count, including those left unused because of empty buckets.
        for (int k = shown; k < obj_list.Count; ++k)
        {
            obj_list[k].SetActive(false);
        }
        // Leaves 530 units below the last row for the next section; an empty section returns
        // startPos.y unchanged.
        return pass ? reture_y - 530 : reture_y;
    }
    
    /// <summary>
    /// Returns id_list[idx] and advances idx. It returns null when the list is null, exhausted, or
    /// the entry is null. Oven-group entries whose l_grade differs from AccountManager.grade are
    /// skipped by recursing to the next index.
    /// </summary>
    U ChckItemSellTime<U>(List<U> id_list, ref int idx, bool isInclude_child) where U : shopinfo
    {
        if (null == id_list || id_list.Count <= idx)
        {
            return null;
        }
        var id_data = id_list[idx++];
        if (null == id_data)
            return null;
        if (id_data.group_type == ShopGroup.Oven && id_data.l_grade != AccountManager.grade)
        {
                return ChckItemSellTime(id_list, ref idx, isInclude_child);
        }
        return id_data;
    }

    #endregion UpdateItemInfo



    public void UpdateAdCount()
    {
        int currentCount = AccountManager.refresh_ads_count;
        int maxCount = StaticData.shop_config_cshop_refresh_ads_max;
        // Shows remaining over max; for example, max 5 with 2 used gives "3/5".
        m_refreshADCountLabel.text = string.Format("{0}/{1}", maxCount - currentCount, maxCount);

        currentCount = AccountManager.refresh_jewel_count;
        maxCount = StaticData.shop_config_cshop_refresh_jewel_max;
        m_refreshJewelCountLabel.text = string.Format("{0}/{1}", maxCount - currentCount, maxCount);
    }

    /// <summary>
    /// Updates the countdown every second and stops once UTC now passes SystemManager's refresh
    /// time; the label then keeps its last text.
    /// </summary>
    IEnumerator UpdateRefreshTIme()
    {
        WaitForSeconds wait = new WaitForSeconds(1);
        while (true)
        {
            var refreshTime = SingletonObject<SystemManager>.Instance.m_refresh_time;
            if (DateTime.UtcNow > refreshTime)
                yield break;

            var sub = refreshTime - DateTime.UtcNow;
            m_refreshTimeLabel.text = Utility.castTimeRest((long)sub.TotalSeconds, false);

            yield return wait;
        }
    }

    public void MoveScrollView(ShopPos _sp)
    {
        // Goods slots sit under m_SubChild, so its local position is subtracted before scrolling
        // down to the stored section Y.
        SpringPanel.Begin(m_ShopScrollView.gameObject, -m_SubChild.localPosition + Vector3.down * m_GoodsPosY[(int)_sp], null);
    }

    #region listener
    void pressADBtn(GameObject go)
    {
        int currentCount = AccountManager.refresh_ads_count;
        int maxCount = StaticData.shop_config_cshop_refresh_ads_max;
        // With ad views left, plays a shop video ad; with none left, asks the server for an
        // ad-cost refresh directly.
        if(maxCount - currentCount > 0)
        {
            SingletonObject<AlvaraManager>.Instance.CallPlayVideoAd((int)ADType.Shops);
        }
        else
        {
            Singleton<NetworkManager>.Instance.refreshShopList(CostType.ADS);
        }
    }

    void pressJewelBtn(GameObject go)
    {
        Singleton<NetworkManager>.Instance.refreshShopList(CostType.JEWEL);
    }

    void pressShopEventBtn(GameObject go)
    {
        Debug.Log("PressShopEvent");
    }
    #endregion

}
