/*
 * Shows the friend list in an infinite scroll view that SetInfo fills from a JSON node. ShowPanel,
 * the refresh button and FinishDelete each request that list again. The scroll view reads items by
 * index through OnGetItemInfo from m_curEnumerable, so each sort replaces that sequence and
 * reopens the scroll. A popup with three buttons is created once in Awake and handed to every
 * friend item. The login buttons show the current login type and start a Facebook or WeChat
 * conversion, throttled to one press per second.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;


public class FriendsPanel : BasePanel 
{
    /// <summary>
    /// Tint for a button that is not yet connected; loginedColor marks the connected one.
    /// </summary>
    readonly Color32 loginColor = new Color32(128, 176, 255, 255);
    readonly Color32 loginedColor = new Color32(111, 112, 219, 255);

	[SerializeField] UILabel m_FacebookBtnLabel;
    [SerializeField] UILabel m_WeChatBtnLabel;
	[SerializeField] UISprite m_FacebookBtn;
    [SerializeField] UISprite m_WeChatBtn;
	
	[SerializeField] GameObject m_AddFriendsBtn;
	[SerializeField] GameObject m_SortBtn;
    [SerializeField] GameObject m_Refresh;
	
    [SerializeField] UIScrollView m_FriendsScrollView;
    [SerializeField] InfScrollView m_InfScrollView;
    [SerializeField] FriendItem m_MyInfoItem;
    [SerializeField] UILabel m_FriendCountLabel;
    
    [SerializeField] public SelectRanker m_SelectFaceBook;
    
    [HideInInspector] public PopupButtons m_PopupButtons;
    /// <summary>
    /// The list is static, so every instance shares it; the sort actions are bound to this panel,
    /// and the Count check in Awake keeps them from being added twice.
    /// </summary>
    static List<friendInfo> m_FriendInfoList = new List<friendInfo>();
    /// <summary>
    /// Lazily ordered view over m_FriendInfoList, so it reflects the list's contents whenever it is
    /// read.
    /// </summary>
    IOrderedEnumerable<friendInfo> m_curEnumerable;
    List<System.Action> m_SortActionList = new List<System.Action>();
    /// <summary>
    /// Sort positions cycle through 0, 1 and 2 over m_SortActionList.
    /// </summary>
    const int m_MaxSortNum = 3;
    int m_CurSortNum;
    /// <summary>
    /// Set from the JSON count; it is both the scroll length and the bound checked in
    /// OnGetItemInfo.
    /// </summary>
    int m_FriendCount;
    /// <summary>
    /// Time of the last login press, shared by both the Facebook and WeChat buttons.
    /// </summary>
    float m_FacebookTime;

    void Awake()
    {
        // Starting at 1 makes the first sort press go to index 2 (league point), then wrap to 0
        // (nickname), then 1 (level).
        m_CurSortNum = 1;
        if (m_SortActionList.Count == 0)
        {
            m_SortActionList.Add(SortByNickName);
            m_SortActionList.Add(SortByLevel);
            m_SortActionList.Add(SortByLeaguePoint);
        }

        GameObject temp = SingletonObject<UIManager>.Instance.InstantiateItem("popup_buttons");
        // Parented to this panel and set up with three buttons, then hidden until a friend item
        // opens it.
        temp.transform.parent = transform;
        temp.SetActive(true);
        m_PopupButtons = temp.GetComponent<PopupButtons>();
        m_PopupButtons.AddButton(ButtonItem.ButtonColor.btn_yellow);
        m_PopupButtons.AddButton(ButtonItem.ButtonColor.btn_red);
        m_PopupButtons.AddButton(ButtonItem.ButtonColor.btn_green);
        m_PopupButtons.ScrollHeight = 150f;
        m_PopupButtons.ScrollWidth = 250f;
        m_PopupButtons.ItemHeight = 50f;
        temp.SetActive(false);

        m_InfScrollView.OnGetItemInfo = OnGetItemInfo;
        m_InfScrollView.OnCreateItemObject = OnCreateItemObject;
        // If Init fails the scroll view is dropped. The sorts check for
        // that.
        if (!m_InfScrollView.Init(InitFriendItem, 0, 0, string.Empty))
        {
            m_InfScrollView = null;
        }

        // A click on the panel background hides the popup buttons.
        UIEventListener.OnClickEvent(gameObject, PressPopupBtnOff);
        UIEventListener.OnClickEvent(m_SortBtn, PressSortbtn);
        UIEventListener.OnClickEvent(m_FacebookBtn.gameObject, PressFacebookLoginBtn);
        UIEventListener.OnClickEvent(m_WeChatBtn.gameObject, PressWeChatLoginBtn);
        UIEventListener.OnClickEvent(m_AddFriendsBtn, PressAddFriendsBtn);
        UIEventListener.OnClickEvent(m_Refresh, PressRefreshBtn);
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(null);

        m_PopupButtons.SetButtonText(0, "profile");
        m_PopupButtons.SetButtonText(1, "delete_friend");
        m_PopupButtons.SetButtonText(2, "reqeust_game");
        Singleton<NetworkManager>.Instance.getFriendList();
        m_PopupButtons.SetActive(false);
        // The label shows 0 online until SetInfo replaces it with counts from the node.
        m_FriendCountLabel.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("online_friends"), 0, m_FriendInfoList.Count);
        m_MyInfoItem.SetInfo();
        ActiveLoginBtn();
        m_FacebookTime = 0f;
    }

    public void ActiveLoginBtn()
    {
        bool facebookLogined = (SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.facebook);
        bool wechatLogined = (SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.wechat);
        m_FacebookBtn.SetActive(true);
        // Only the Facebook button is shown, though the WeChat button's color, label and collider
        // are still set below.
        m_WeChatBtn.SetActive(false);

        m_FacebookBtn.color = facebookLogined ? loginedColor : loginColor;
        m_FacebookBtnLabel.text = Singleton<DataManager>.Instance.GetLanguage(facebookLogined ? "connected" : "connect");
        m_WeChatBtn.color = wechatLogined ? loginedColor : loginColor;
        m_WeChatBtnLabel.text = Singleton<DataManager>.Instance.GetLanguage(wechatLogined ? "connected" : "connect");
        if (facebookLogined)
        {
            // A disabled collider blocks further presses on a button that is already connected.
            m_FacebookBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_FacebookBtn.GetComponent<BoxCollider>().enabled = true;
        }

        if (wechatLogined)
        {
            m_WeChatBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_WeChatBtn.GetComponent<BoxCollider>().enabled = true;
        }
    }

    public void SetInfo(JSONNode node)
    {
        // The shared list is replaced on each call, and a null node leaves it empty with a count
        // of 0.
        m_FriendInfoList.Clear();
        int onlinePeople = 0;
        if (node != null)
        {
            m_FriendCount = node.Count;
            for (int i = 0; i < m_FriendCount; i++)
            {
                friendInfo temp = new friendInfo(node[i]);
                m_FriendInfoList.Add(temp);
                // Only a status_online value of 1 counts as online.
                if (temp.status_online == 1) onlinePeople++;
            }
        }
        else
        {
            m_FriendCount = 0;
        }

        // OrderByDescending is stable, so friends with equal status keep the order they had in the
        // node.
        SortByOnline();
        m_FriendCountLabel.text = string.Format(Singleton<DataManager>.Instance.GetLanguage("online_friends"), onlinePeople, m_FriendInfoList.Count);
    }

    object OnGetItemInfo(int index)
    {
        // An index at or past the friend count yields null.
        if (index < m_FriendCount)
        {
            return m_curEnumerable.ElementAt(index);
        }
        return null;
    }

    GameObject OnCreateItemObject()
    {
        GameObject go = SingletonObject<UIManager>.Instance.InstantiateItem("friends_info");
        return go;
    }

    void InitFriendItem(GameObject _item)
    {
        FriendItem friendItem = _item.GetComponent<FriendItem>();
        friendItem.SetButtons(FriendItem.ItemType.MyFriend, m_PopupButtons);
        friendItem.gameObject.AddComponent<UIDragScrollView>().scrollView = m_FriendsScrollView;
    }

    public void FinishDelete()
    {
        BasePanel temp = SingletonObject<UIManager>.Instance.GetPanel<BasePanel>(UIKey.popup_notice_yn);
        if (temp)
        {
            temp.BackEvent();
        }

        Singleton<NetworkManager>.Instance.getFriendList();
    }

    void PressFacebookLoginBtn(GameObject go)
    {
        if (SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.facebook) return;
        // Presses less than one second after the last login press are ignored.
        if (Time.time - m_FacebookTime < 1f) return;
        m_FacebookTime = Time.time;
		SingletonObject<AlvaraManager>.Instance.CallConversionFacebook();
    }

    void PressWeChatLoginBtn(GameObject go)
    {
        if (SingletonObject<AlvaraManager>.Instance.m_LoginType == LoginType.wechat) return;
        // Uses the same timestamp as the Facebook button, so either press blocks both for one
        // second.
        if (Time.time - m_FacebookTime < 1f) return;
        m_FacebookTime = Time.time;
        SingletonObject<AlvaraManager>.Instance.SetWeChatFuncAndDone(2);
    }

    void PressAddFriendsBtn(GameObject go)
    {
        m_PopupButtons.SetActive(false);
        SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_addfriends, null);
    }

    void PressSortbtn(GameObject go)
    {
        // Advances before running, wrapping 3 back to 0.
        m_CurSortNum++;
        if (m_CurSortNum == m_MaxSortNum)
        {
            m_CurSortNum = 0;
        }
        m_SortActionList[m_CurSortNum]();
    }

    void SortByOnline()
    {
        m_curEnumerable = m_FriendInfoList.OrderByDescending(friend => friend.status_online);
        if (m_InfScrollView)
            m_InfScrollView.OpenScroll(0, m_FriendCount, 0);
    }

    void SortByNickName()
    {
        m_curEnumerable = m_FriendInfoList.OrderBy(friend => friend.nickname);
        if(m_InfScrollView)
            m_InfScrollView.OpenScroll(0, m_FriendCount, 0);
    }

    void SortByLevel()
    {
        m_curEnumerable = m_FriendInfoList.OrderBy(friend => friend.level);
        if (m_InfScrollView)
            m_InfScrollView.OpenScroll(0, m_FriendCount, 0);
    }

    void SortByLeaguePoint()
    {
        m_curEnumerable = m_FriendInfoList.OrderBy(friend => friend.league_point);
        if (m_InfScrollView)
            m_InfScrollView.OpenScroll(0, m_FriendCount, 0);
    }

    void PressPopupBtnOff(GameObject go)
    {
        m_PopupButtons.SetActive(false);
    }

    void PressRefreshBtn(GameObject go)
    {
        Singleton<NetworkManager>.Instance.getFriendList();
    }

    public Texture2D GetFacebookTexture(ulong friendIdx)
    {
        Texture2D temp = null;
        // Returns null when no friend has that index; otherwise it returns whatever
        // GetFriendTexture gives for the friend's Facebook id.
        friendInfo info = m_FriendInfoList.Find(a => a.user_idx == friendIdx);
        if (info != null)
        {
            temp = SingletonObject<AlvaraManager>.Instance.GetFriendTexture(info.facebook_id);       
        }
        return temp;
    }
}
