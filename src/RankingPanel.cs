/*
 * Shows the season ranking popup with three lists: the overall ranking, the friends ranking and
 * the previous season's ranking. Each list feeds its own InfScrollView through index callbacks
 * over a list of RankInfo placeholders. SetItems must run first: it calls Create to allocate the
 * placeholders and the SelectRanker, fills the overall list from server JSON and opens that
 * scroll. The friends list is loaded on demand: pressFriendBtn asks the network while m_isChange
 * is set, and SelectFriend sorts the reply, assigns ranks and clears the flag. Previous-season
 * data arrives through SetPrevRankInfo, and ChangePrevUI switches the title, buttons and lists
 * between the current and previous views.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RankingPanel : BasePanel
{
    [SerializeField]
    private UIScrollView m_AllScrollview;
    [SerializeField]
    private UIScrollView m_FriendScrollview;
    [SerializeField]
    private GameObject m_ClubBtn;
    [SerializeField]
    private GameObject m_RankRewardBtn;
    [SerializeField]
    private GameObject m_GotoAllBtn;
    [SerializeField]
    private GameObject	m_DragBtn;

    [SerializeField]
    private GameObject m_PlayerBtn;

    [SerializeField]
    private GameObject m_AllBtn;
    [SerializeField]
    private UIToggle m_AllToggle;
    [SerializeField]
    private GameObject m_FriendBtn;
    [SerializeField]
    private GameObject[] m_CloseBtn;
    [SerializeField]
    private RankItem m_myRank;
    [SerializeField]
    private InfScrollView m_AllScroll;
    [SerializeField]
    private InfScrollView m_FriendScroll;
    [SerializeField]
    private InfScrollView m_PrevScroll;
    [SerializeField]
    private PrevSeasonRanking m_PreRanking;
    [SerializeField]
    private UISprite[] m_AllBtnSprite;
    [SerializeField]
    private UILabel m_PanelTitle;
    /// <summary>
    /// True from OnEnable until SelectFriend rebuilds the friends list. While it is set,
    /// pressFriendBtn requests fresh data and pressCloseBtn skips sending friend ranks.
    /// </summary>
    bool m_isChange;

    /// <summary>
    /// Read only by OpenPrevRanking; when false, the previous ranking is requested from the network
    /// instead of being shown again.
    /// </summary>
    bool m_isPrevRank;
    /// <summary>
    /// Number of overall entries from the last SetItems, used as the item count when the overall
    /// scroll opens.
    /// </summary>
    int m_RankCount;
    /// <summary>
    /// Number of friend rows shown, capped at 30. It also bounds the rank pass in SelectFriend and
    /// the two friend info strings.
    /// </summary>
    int m_FriendsCount;
    int m_LoadCount;

    /// <summary>
    /// The player's overall rank from my_rank; ChangePicture uses it as a 1-based index into
    /// m_RankerList when it lies in 1..100.
    /// </summary>
    int m_myAllRank;
    int m_myAllUpdown;
    int m_myFriendsRank;
    int m_myFriendsUpdown;

    RankInfo m_CurMyRank;
    RankInfo m_PrevMyRank;

    float m_deltaTime;
    /// <summary>
    /// The player's 1-based position in the sorted friends list, or -1 when unknown; set by
    /// SelectFriend and reset by OnDisable.
    /// </summary>
    int m_myFriendRank;
    SpringPanel m_ScrollviewSpringPanel;

    /// <summary>
    /// Create fills these lists with empty RankInfo placeholders, and later data overwrites those
    /// objects in place, so the scroll callbacks always index existing objects.
    /// </summary>
    List<RankInfo> m_RankerList;
    List<RankInfo> m_FriendsList;
    List<RankInfo> m_PrevRankerList;

    [HideInInspector]
    public SelectRanker m_SelectRanker;

    /// <summary>
    /// Allocates the lists and wires the buttons and scroll callbacks. A scroll whose Init returns
    /// false is set to null, so the later checks in SetItems and SelectFriend log an error instead
    /// of opening it.
    /// </summary>
    void Awake()
    {
        m_RankerList = new List<RankInfo>();
        m_FriendsList = new List<RankInfo>();
        m_PrevRankerList = new List<RankInfo>();
        m_LoadCount = 0;
        m_myFriendRank = -1;
        m_isPrevRank = false;
        for (int i = 0; i < m_CloseBtn.Length; i++)
        {
            UIEventListener.OnClickEvent(m_CloseBtn[i], pressCloseBtn);
        }

        UIEventListener.OnClickEvent(m_AllBtn, pressAllBtn);
        UIEventListener.OnClickEvent(m_FriendBtn, pressFriendBtn);
        UIEventListener.OnClickEvent(m_RankRewardBtn, pressRewardBtn);
        UIEventListener.OnClickEvent(m_GotoAllBtn, PressGotoAllBtn);

        UIEventListener.OnPressEvent(m_DragBtn, pressSelectBtn);
        UIEventListener.OnPressEvent(m_DragBtn, pressSelectBtn); //4번 터치 이슈로 추가
        
        m_AllScroll.OnGetItemInfo = OnGetItemInfo;
        m_AllScroll.OnCreateItemObject = OnCreateItemObject;
        if (m_AllScroll.Init(AllrankItemInit, 0, 0, string.Empty) == false)
        {
            m_AllScroll = null;
        }
        m_FriendScroll.OnGetItemInfo = OnFriendGetItemInfo;
        m_FriendScroll.OnCreateItemObject = OnCreateItemObject;
        if (m_FriendScroll.Init(FriendrankItemInit, 0, 0, string.Empty) == false)
        {
            m_FriendScroll = null;
        }
        m_PrevScroll.OnGetItemInfo = OnGetPrevItemInfo;
        m_PrevScroll.OnCreateItemObject = OnCreateItemObject;
        if (m_PrevScroll.Init(PrevrankItemInit, 0, 0, string.Empty) == false)
        {
            m_PrevScroll = null;
        }
    }

    /// <summary>
    /// Returns the overall entry at the scroll's index, or null past the end of the list. Because
    /// Create pre-fills placeholders, an in-range index returns an entry even when the server sent
    /// fewer ranks.
    /// </summary>
    object OnGetItemInfo(int index)
    {
        RankInfo info = null;
        if (index < m_RankerList.Count)
        {
            info = m_RankerList[index];
        }

        return info;
    }

    /// <summary>
    /// Shared by all three scrolls: each row is a new friends_info_rank item from UIManager, then
    /// set up by that scroll's own init callback below.
    /// </summary>
    GameObject OnCreateItemObject()
    {
        GameObject obj = SingletonObject<UIManager>.Instance.InstantiateItem("friends_info_rank");

        return obj;
    }

    object OnFriendGetItemInfo(int index)
    {
        RankInfo info = null;
        if (index < m_FriendsList.Count)
        {
            info = m_FriendsList[index];
        }

        return info;
    }

    object OnGetPrevItemInfo(int index)
    {
        RankInfo info = null;
        if(index< m_PrevRankerList.Count)
        {
            info = m_PrevRankerList[index];
        }

        return info;
    }

    /// <summary>
    /// The three init callbacks differ only in m_isFriend: true for friend rows, false for overall
    /// and previous-season rows.
    /// </summary>
    void AllrankItemInit(GameObject item)
    {
        RankItem rankItem = item.GetComponent<RankItem>();
        rankItem.m_isFriend = false;
    }

    void FriendrankItemInit(GameObject item)
    {
        RankItem rankItem = item.GetComponent<RankItem>();
        rankItem.m_isFriend = true;
    }

    void PrevrankItemInit(GameObject item)
    {
        RankItem rankItem = item.GetComponent<RankItem>();
        rankItem.m_isFriend = false;
    }

    /// <summary>
    /// Forgets the friend rank when the panel is hidden, so ChangePicture leaves the friends list
    /// alone until SelectFriend sets the rank again.
    /// </summary>
    void OnDisable()
    {
        if ( 0 < m_myFriendRank)
        {
            m_myFriendRank = -1;
        }
    }
    
    /// <summary>
    /// Marks the friends data as stale each time the panel is shown, so the next friends tab press
    /// fetches it again.
    /// </summary>
    void OnEnable()
    {
        m_isChange = true;    
    }

    /// <summary>
    /// Creates a new SelectRanker under this panel and appends 100 placeholders to the overall and
    /// previous lists and 50 to the friends list. The lists must already exist from Awake, and each
    /// call appends again.
    /// </summary>
    public void Create()
    {        
        m_SelectRanker = SingletonObject<UIManager>.Instance.InstantiateItem(UIKey.select_ranker.ToString()).GetComponent<SelectRanker>();
        m_SelectRanker.SetActive(false);
        m_CurMyRank = new RankInfo();
        m_PrevMyRank = new RankInfo();        
        Utility.MoveChildObject(this.transform, m_SelectRanker.transform, true, true);       
        for (int i = 1; i <= 100; i++) 
        {
            RankInfo rankInfo = new RankInfo();            
            m_RankerList.Add( rankInfo );

            rankInfo = new RankInfo();
            m_PrevRankerList.Add(rankInfo);
        }

        for (int i = 0; i < 50; i++)
        {
            RankInfo rankInfo = new RankInfo();            
            m_FriendsList.Add(rankInfo);

        }
    }

    /// <summary>
    /// Handles the overall ranking reply. It resets the timer and the UI to the overall tab, fills
    /// ranks, records the player's rank and opens the scroll offset by the previous-season block's
    /// height.
    /// </summary>
    public void SetItems( JSONNode node )
    {
        Create();
        m_deltaTime = 0;

        m_PanelTitle.text = Singleton<DataManager>.Instance.GetLanguage( "ranking" );

        m_AllScrollview.ResetPosition();
        m_AllToggle.value = true;

        m_AllScrollview.gameObject.SetActive(true);
        m_FriendScrollview.gameObject.SetActive(false);
        m_PrevScroll.gameObject.SetActive( false);        

        JSONNode Rank = node["rank"];
        int i = 0;
        m_RankCount = Rank.Count;
        // Ranks are keyed by the strings "1" to Count, and key i goes to index i - 1, so a Count
        // of 3 fills indices 0 to 2. Count must not exceed the placeholders Create added.
        for (i = 1; i <= Rank.Count; i++)
        {
            m_RankerList[i - 1].SetRankInfo(i, Rank[i.ToString()]);
        }

        // my_rank is read as an object with a rank field.
        m_CurMyRank.SetRankInfo(node["my_rank"]["rank"].AsInt, node["my_rank"]);
        // The overall rank and updown are cached so pressAllBtn can restore them on m_myRank after
        // the friends tab has been shown.
        m_myAllUpdown = node["my_updown"].AsInt;
        m_myAllRank = node["my_rank"]["rank"].AsInt;
        
        // Hands the previous-season block its data and the server time.
        m_PreRanking.SetInfo(node["prev_rank"], node["server_time"].AsDateTime);
        m_myRank.SetRankInfo(m_CurMyRank);

        if(m_AllScroll)
        {
            m_AllScroll.OpenScroll(0, m_RankCount, m_PreRanking.GetSizeHeight());  
        }
        else
        {
            Debug.LogError("Scroll이 없습니다.");
        }
              
        ShowPanel();
    }

    /// <summary>
    /// Handles the friends ranking reply. It copies and sorts the data only while m_isChange is
    /// set; the rank pass below runs either way, and then the scroll reopens.
    /// </summary>
    public void SelectFriend( JSONNode node )
    {
        if(m_isChange)
        {
            ulong my_idx = AccountManager.user_idx;
            int current = -1;            
            // The last node is not read as a friend, so node.Count - 1 entries are used and at
            // most 30 are shown; for example, 41 nodes give 40 friends with 30 shown.
            if(30 < (node.Count-1) )
            {
                m_FriendsCount = 30;
            }
            else
            {
                m_FriendsCount = node.Count-1;
            }
            
            // All node.Count - 1 entries are copied, including those past the 30 shown, so that
            // count must fit within the 50 placeholders.
            for (int i = 0; i < (node.Count-1); i++)
            {
                m_FriendsList[i].SetRankInfo(0, node[i]);
                if(node[i]["user_idx"].Asulong.CompareTo(my_idx) == 0)
                {
                    current = i;
                }                
            }

            // Sorts best first: higher l_point, then higher level, then more wins, then fewer
            // losses. The loss comparison is negated twice, so with equal points, level and wins,
            // a player with 2 losses comes before one with 5. The whole list is sorted,
            // placeholders included.
            m_FriendsList.Sort( delegate ( RankInfo a, RankInfo b)
            {                
                int result = a.l_point.CompareTo(b.l_point);
                if ( 0 == result )
                {
                    result = a.level.CompareTo(b.level);
                    if (0 == result)
                    {
                        result = a.winCount.CompareTo(b.winCount);
                        if (0 == result)
                        {                           
                            result = a.loseCount.CompareTo(b.loseCount) * -1 ;
                            
                        }
                    }
                }
                return result* -1 ;
                
            });           
        }

        // Position i + 1 is the new friend rank. If it differs from the stored rank, both rank and
        // updown are updated; otherwise a changed point total sets updown to 2.
        for (int i = 0; i < m_FriendsCount; i++)
        {            
            if ( m_FriendsList[i].isChangeRank(i + 1) )
            {                
                m_FriendsList[i].setRank(i+1);
                m_FriendsList[i].ChangeUpdown(i+1);
            }
            else//순위가 변경되지 않을 경우
            {                
                if ( m_FriendsList[i].isChangePoint())
                {                    
                    m_FriendsList[i].setUpdown( 2 );
                }
            }

            // Only on a rebuild is the player's own row found and pushed to m_myRank, which
            // ChangePicture and the friends tab then rely on.
            if ( ( m_isChange ) && m_FriendsList[i].idx.CompareTo( AccountManager.user_idx ) == 0 )
            {
                m_myFriendRank = i + 1;
                m_myRank.m_friendRank = i + 1;
                m_myRank.m_friendUpdown = m_FriendsList[i].Updown;
                m_myRank.SelectFriendsRanking();
            }
        }
        // Cleared here so later tab presses reuse this list until OnEnable marks it stale.
        m_isChange = false;

        if( m_FriendScroll)
        {
            m_FriendScroll.OpenScroll(0, m_FriendsCount, 0);
        }
        else
        {
            Debug.LogError("Scroll이 없습니다.");
        }
    }

    /// <summary>
    /// Counts the season timer down in 60-second steps. Once more than 60 seconds have accumulated,
    /// 60 is subtracted from the remaining time, the label is refreshed and the accumulator
    /// restarts at zero; with 60.02 seconds gathered, the extra 0.02 is dropped.
    /// </summary>
    void Update()
    {
        if ( 60.0f < m_deltaTime )//60초가 지나면
        {
            m_PreRanking.m_RemainSeasonTime = m_PreRanking.m_RemainSeasonTime - 60.0f;
            m_PreRanking.UpdateRemainLabel();
            m_deltaTime = 0.0f;
        }
        m_deltaTime += Time.deltaTime;
    }

    public double GetRemainSeasonTime()
    {
        return m_PreRanking.m_RemainSeasonTime;
    }

    /// <summary>
    /// Fills the previous-season list and switches the UI to it. prevRank is read by 0-based
    /// position, unlike rank in SetItems, and the loop stops at the placeholder count.
    /// </summary>
    public void SetPrevRankInfo(JSONNode node)
    {
        JSONNode Rank = node["prevRank"];
        for (int i=1; i <= Rank.Count && i <= m_PrevRankerList.Count; i++)
        {
            m_PrevRankerList[i - 1].SetPrevRankInfo(i, Rank[i-1]);            
        }

        // When my_prevRank has no rank, the player's previous entry is marked as absent instead.
        if ( node["my_prevRank"]["rank"] != null)
        {
            m_PrevMyRank.SetRankInfo(node["my_prevRank"]["rank"].AsInt, node["my_prevRank"]);
        }
        else
        {
            m_PrevMyRank.NotExistPrevRankInfo();
        }
        ChangePrevUI( true);

        m_PrevScroll.OpenScroll(0, Rank.Count, 0);

    }

    /// <summary>
    /// Pushes a new picture to the player's own rows. Ranks are 1-based, so an overall rank of 7
    /// updates index 6 and refreshes that scroll item. Ranks outside 1..100 overall or 1..30 among
    /// friends change only m_myRank.
    /// </summary>
    public void ChangePicture(ushort cookie_id)
    {
        m_myRank.ChangePicture(cookie_id);
        if ( (0 < this.m_myAllRank) && (m_myAllRank<=100) )
        {
            m_RankerList[m_myAllRank - 1].ChangePicture(cookie_id);
            m_AllScroll.SelectItemUpdate(m_myAllRank - 1);
        }
        if(0 < m_myFriendRank && m_myFriendRank <= 30)
        {
            m_FriendsList[m_myFriendRank - 1].ChangePicture(cookie_id);
            m_FriendScroll.SelectItemUpdate(m_myFriendRank - 1);
        }
    }

    /// <summary>
    /// Builds comma-separated "idx":updown pairs for the shown friends, without braces. Two friends
    /// with idx 12 and 34 and updown 1 and 0 give "12":1,"34":0; with no friends shown, the result
    /// is an empty string.
    /// </summary>
    public string getFriendUpdownInfo()
    {
        string strUpdown = string.Empty;

        string tempUpdown = string.Empty;
        for (int i = 0; i < m_FriendsCount; i++)
        {
            tempUpdown = string.Format("\"{0}\":{1}", m_FriendsList[i].idx, m_FriendsList[i].Updown);
            if (string.IsNullOrEmpty(strUpdown))
            {
                strUpdown = tempUpdown;
            }
            else
            {
                strUpdown = string.Format("{0},{1}", strUpdown, tempUpdown);
            }

        }
        Debug.Log(strUpdown);
        return strUpdown;
    }
    /// <summary>
    /// Uses the same format as getFriendUpdownInfo, with each friend's l_point as the value.
    /// </summary>
    public string getFriendPointInfo()
    {
        string strPoint = string.Empty;

        string tempPoint = string.Empty;
        for (int i = 0; i < m_FriendsCount; i++)
        {
            tempPoint = string.Format("\"{0}\":{1}", m_FriendsList[i].idx, m_FriendsList[i].l_point);
            if (string.IsNullOrEmpty(strPoint))
            {
                strPoint = tempPoint;
            }
            else
            {
                strPoint = string.Format("{0},{1}", strPoint, tempPoint);
            }

        }

        Debug.Log(strPoint);
        return strPoint;
    }

    /// <summary>
    /// Closes the SelectRanker, then shows the stored previous-season view or asks NetworkManager
    /// for the previous list.
    /// </summary>
    public void OpenPrevRanking()
    {
        m_SelectRanker.endPanel();
        if(m_isPrevRank)
        {
            ChangePrevUI( true);
        }
        else
        {
            Singleton<NetworkManager>.Instance.GetPrevRankList();
        }
    }

    /// <summary>
    /// Switches between the previous-season view (true) and the current view (false): title,
    /// my-rank row, toggle sprites, and which buttons and lists are visible. The friends list is
    /// hidden in both cases.
    /// </summary>
    void ChangePrevUI( bool isPrev )
    {
        if(isPrev)//지난시즌
        {
            m_PanelTitle.text = Singleton<DataManager>.Instance.GetLanguage("last_season_record");
            
            m_myRank.SetRankInfo(m_PrevMyRank);

            m_AllBtnSprite[0].spriteName = "btn_toggle_o_01";
            m_AllBtnSprite[1].spriteName = "btn_toggle_o_02";

            m_FriendBtn.SetActive(false);
            m_RankRewardBtn.SetActive(false);
            m_GotoAllBtn.SetActive(true);
            m_AllScroll.SetActive(false);
            m_FriendScrollview.SetActive(false);
            m_PrevScroll.SetActive(true);
        }
        else
        {
            m_PanelTitle.text = Singleton<DataManager>.Instance.GetLanguage("ranking");
            m_myRank.SetRankInfo(m_CurMyRank);
            m_AllBtnSprite[0].spriteName = "btn_toggle_s_01";
            m_AllBtnSprite[1].spriteName = "btn_toggle_s_02";

            m_FriendBtn.SetActive(true);
            m_RankRewardBtn.SetActive(true);
            m_GotoAllBtn.SetActive(false);
            m_AllScroll.SetActive(true);
            m_FriendScrollview.SetActive(false);
            m_PrevScroll.SetActive(false);
        }
    }

    /// <summary>
    /// Ignored while the previous-season list is shown; the way back is the goto-all button.
    /// Otherwise it restores the cached overall rank on m_myRank and shows the overall list.
    /// </summary>
    void pressAllBtn( GameObject go )
    {  
        m_SelectRanker.endPanel();
        if( m_PrevScroll.gameObject.activeInHierarchy)
        {
            return;
        }
        m_FriendScrollview.gameObject.SetActive(false);
        m_myRank.SelectAllRanking(m_myAllRank, m_myAllUpdown);
        m_myRank.SetRankInfo(m_CurMyRank);
        m_AllScrollview.gameObject.SetActive(true);
        m_PrevScroll.gameObject.SetActive(false);
    }

    /// <summary>
    /// While m_isChange is set, the friends data is requested from the network; otherwise the
    /// stored list is shown and m_myRank switches to the friend rank.
    /// </summary>
    void pressFriendBtn( GameObject go )
    {
        m_SelectRanker.endPanel();
        m_AllScrollview.gameObject.SetActive(false);
        if ( m_isChange )
        {
            Singleton<NetworkManager>.Instance.getFriendRankInfo();
        }
        else
        {
            m_myRank.SelectFriendsRanking();
        }      
        m_FriendScrollview.gameObject.SetActive(true);
        m_PrevScroll.gameObject.SetActive(false);
    }

    void pressBgBtn( GameObject go, bool flag )
    {
        m_SelectRanker.endPanel();
    }

    /// <summary>
    /// When the friends list was built since the panel was shown, this calls setFriendRankInfo
    /// before closing.
    /// </summary>
    void pressCloseBtn( GameObject go )
    {
        m_SelectRanker.endPanel();
        if ( m_isChange == false)
        {
            Singleton<NetworkManager>.Instance.setFriendRankInfo();
        }
        EndPanel();
    }

    /// <summary>
    /// Hides the SelectRanker whenever the drag area is pressed, reaching it through the ranking
    /// popup registered in UIManager.
    /// </summary>
    void pressSelectBtn( GameObject go, bool flag )
    {
        //리스트가 내려가지 않는 이슈때문에.
        RankingPanel ranking = SingletonObject<UIManager>.Instance.GetPanel<RankingPanel>( UIKey.popup_ranking );
        if(ranking)
        {
            ranking.m_SelectRanker.SetActive(false);
        }
    }

    void pressRewardBtn( GameObject go )
    {
        m_SelectRanker.endPanel();
        SingletonObject<UIManager>.Instance.OpenPanel( UIKey.popup_ranking_reward, null );  
    }

    void PressGotoAllBtn( GameObject go )
    {
        ChangePrevUI(false);
    }
}
