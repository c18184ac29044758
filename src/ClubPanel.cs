/*
 * Runs the club screen. It loads club and oven-event data from a server JSON node, fills the
 * history view, and keeps the history in AccountManager.club. Entries of locally saved types are
 * appended to a history text file named from the server time. A one-second coroutine counts down
 * the oven-event timer and the cookie-request cooldown, and a per-frame coroutine turns finished
 * on-screen keyboard text into club chat messages. SetInfo must reset the view before SetHistory
 * runs, and SetHistory must fill listNewLocalHistory before AppendNewHistory writes and clears it.
 * m_UpdateHistory is static, so every instance shares it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.IO;

public class ClubPanel : BasePanel {

    [SerializeField] private UISprite   m_ClubMark          = null;
    [SerializeField] private UISprite   m_ClubTropy         = null;
    [SerializeField] private UISprite   m_ClubOven          = null;
    [SerializeField] private UISprite   m_ClubOvenInActive  = null;
    [SerializeField] private UISprite   m_ClubGoalCountLock = null;
    [SerializeField] private UISprite   m_ClubActiveOvenLevel  = null;
    [SerializeField] private UISprite   m_ClubInactiveOvenLevel = null;

    [SerializeField] private UILabel    m_ClubGoalCountLabel    = null;
    [SerializeField] private UILabel    m_ClubNameLabel         = null;
    [SerializeField] private UILabel    m_ClubPointLabel        = null;
    [SerializeField] private UILabel    m_RemainOvenLabel       = null;
    [SerializeField] private UILabel    m_RemainRequestLabel    = null;

    [SerializeField] private GameObject m_ClubInfoBtn           = null;
    [SerializeField] private GameObject m_ClubOvenBtn           = null;
    [SerializeField] private GameObject m_ClubOvenCloseBtn      = null;
    [SerializeField] private GameObject m_ClubChatBtn           = null;
    [SerializeField] private GameObject m_RequestBtn            = null;

    [SerializeField] private UISlider   m_OvenSlider            = null;

    [SerializeField] private ClubHistoryView m_HistoryView      = null;
    [SerializeField] private UISprite   m_Anchor                = null;

    //채팅영역
    [SerializeField] private GameObject m_SendChatMsg           = null;
    [SerializeField] private GameObject m_ChatInputField        = null;
    [SerializeField] private UILabel    m_ChatStr               = null;

    [SerializeField] private UIWidget   m_StandardAnchor        = null;
    /// <summary>
    /// The anchor size last applied to the history view; OnGUI compares against it so Resizing runs
    /// only when the size actually changes.
    /// </summary>
    private Vector2 m_StandardSize = default(Vector2);
    

    private bool m_KeyboardCanceled = false;
    
    /// <summary>
    /// Chooses which of the two oven buttons ChangeClubOvenOpen shows.
    /// </summary>
    private bool m_IsClubOven           = false;
    private ulong m_Club_idx            = 0; //오븐 때만사용
    private int m_ClubPoint             = 0;
    private int m_GoalCount             = 0;
    private int m_MaxGoalCount          = 0;

    /// <summary>
    /// Seconds left on the oven countdown; each UpdateTime tick lowers it by one and it is clamped
    /// at zero.
    /// </summary>
    private int m_RemainOvenTime        = 0;
    /// <summary>
    /// Seconds until another cookie request is allowed; PressRequestCookieBtn opens the request
    /// popup only when this is zero or less.
    /// </summary>
    private int m_RequestCookieTime     = 0;
    private DateTime m_ServerTime;

    private ulong m_LastHistory         = 0;

    //이벤트 
    private bool m_isEventUpdate        = false;
    /// <summary>
    /// Keeps the virtualKeyboard loop running; OnDisable clears it so the loop ends.
    /// </summary>
    private bool m_CoroutineFlag = false;
    private TouchScreenKeyboard m_virtualKeyboard = null;
    public int m_KeyboardHeight = 0;
    /// <summary>
    /// Null means there is no oven event; the labels then show event_not_exist and the slider is
    /// emptied.
    /// </summary>
    private OvenEvent m_OvenEventData   = null;

    /// <summary>
    /// 로컬 저장 타입
    /// </summary>
    private Dictionary<int, byte> m_SaveLocalHistoryType = null;
    /// <summary>
    /// 클럽 업데이트시 추가될 내용
    /// </summary>
    private static List<ClubHistoryInfo> m_UpdateHistory = null;


    // UI 클럽 정보 셋팅
    public static void SetClubInfoCommand(JSONNode node) {
        // CreatePanel is used here, so the panel is obtained before the data is applied, rather
        // than skipping when none exists.
        ClubPanel clubPanel = SingletonObject<UIManager>.Instance.CreatePanel<ClubPanel>(UIKey.Club_Panel);
        if (clubPanel) {
            clubPanel.SetInfo(node);
        }
    }

    /// <summary>
    /// 클럽 포인트 상승
    /// </summary>
    /// <param name="clubPoint"></param>
    /// <param name="goalPoint"></param>
    public static void UpdateClubPoint(int clubPoint, int goalPoint) {
        // Uses GetPanel, so point changes are dropped when no club panel exists.
        ClubPanel clubPanel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
        if (clubPanel) {
            clubPanel.UpdateClubPointAndRefresh(clubPoint, goalPoint);
        }
    }

    /// <summary>
    /// Own messages are told apart by moving the type code: a chat or request whose sender is the
    /// current user gets 10000 added, so later lookups (OnCreateitem, the local-save set) see a
    /// distinct type value.
    /// </summary>
    public static void TransformType(ClubHistoryInfo history) {

        switch ((ClubChat)history.contentType) {
            case ClubChat.chat:
            case ClubChat.request:
                if (history.senderIdx == AccountManager.user_idx) { history.contentType += 10000; } //내목소리 채팅구별
                break;
        }
    }




    void OnEnable() {
        m_CoroutineFlag = true;
    }

    /// <summary>
    /// Resetting the anchors here returns the SocialPanel and this panel to zero offsets whenever
    /// the panel is hidden.
    /// </summary>
    void OnDisable() {
        m_CoroutineFlag = false;
        ResetAnchor();
    }

    /// <summary>
    /// OnGUI can run several times a frame, so the size comparison keeps the history view from
    /// being resized on every call.
    /// </summary>
    void OnGUI() {
        if (!this.m_StandardSize.Equals(m_StandardAnchor.localSize)) {

            //백키누르면 SocialPanel 기준으로 설정되는 화면을 
            //클럽채팅에서 다시 기준으로 맞추어 줌
            Debug.LogFormat("{0} -> {1}", this.m_StandardSize, m_StandardAnchor.localSize);
            m_HistoryView.Resizing(m_StandardAnchor.localSize.x, m_StandardAnchor.localSize.y);
            this.m_StandardSize = m_StandardAnchor.localSize;
        }
    }

    /// <summary>
    /// The item factory and lookup callbacks are assigned before Init, so the view has them when it
    /// first builds.
    /// </summary>
    void Awake() {
        m_StandardSize = default(Vector2);
        m_HistoryView.OnCreateItemObject = OnCreateitem;
        m_HistoryView.OnGetItemInfo = OnGetItemInfo;
        if (!m_HistoryView.Init()) {
            Debug.Log("historyView 생성실패");
        }
    }

    /// <summary>
    /// Maps a history type to its item prefab; leave and kick share one prefab, and any other type
    /// returns null.
    /// </summary>
    public GameObject OnCreateitem(int type) {
        GameObject go = null;
        switch (type) {
            case (int)ClubChat.sign:
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_list_sign"); break; //가입
            case (int)ClubChat.leave:
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_list_out"); break;//탈퇴
            case (int)ClubChat.kick:
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_list_out"); break;//추방
            case (int)ClubChat.request:
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_Request_info"); break;//쿠키요청
            case (int)ClubChat.my_request://내가보낸 쿠키요청
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_Wish_info"); break;
            case (int)ClubChat.chat:
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_chat_p2"); break;//채팅
            case (int)ClubChat.my_chat://내가보낸 채팅
                go = SingletonObject<UIManager>.Instance.InstantiateItem("Club_chat_p1"); break;
        }

        return go;
    }

    /// <summary>
    /// Returns null when the idx is not in the club history dictionary.
    /// </summary>
    public ClubHistoryInfo OnGetItemInfo(ulong idx) {
        ClubHistoryInfo historyInfo = null;
        AccountManager.club.TryGetValue(idx, out historyInfo);
        return historyInfo;
    }

    void Start () {
        UIEventListener.OnClickEvent(m_ClubChatBtn,     PressChatBtn);
        UIEventListener.OnClickEvent(m_ClubInfoBtn,     PressInfoBtn);
        UIEventListener.OnClickEvent(m_ClubOvenBtn,     PressClubOvenBtn);
        UIEventListener.OnClickEvent(m_RequestBtn,      PressRequestCookieBtn);
    }
	
    /// <summary>
    /// Records the anchor size first, so OnGUI reacts only to later changes; both coroutines stop
    /// when the object is deactivated.
    /// </summary>
    public override void ShowPanel(Action action) {
        base.ShowPanel(action);
        m_StandardSize = m_StandardAnchor.localSize;

        StartCoroutine(UpdateTime());
        StartCoroutine(virtualKeyboard());
    }

	/// <summary>
	/// 패널정보 셋팅 
	/// 1. 클럽정보
	/// 2. 오븐정보
	/// </summary>
    public void SetInfo(JSONNode node) {
        // The view is cleared before the null checks, so it is empty even when the node is
        // missing.
        ResetHistory();
        // Blocks UpdateOvenEventState from requesting event data; SetOvenEventData clears the
        // flag, but it stays set when the node has no oven event.
        m_isEventUpdate = true;
        if (node == null) {
            return;           
        }
        JSONNode club_node = node["club_panel"];
        JSONNode history_node =  node["history"];
        JSONNode oven_node = node["club_oven_event"];

        if (club_node == null) {
            return;
        }

        // Only the keys are checked (ContainsKey); a history whose type is a key is written to the
        // local file instead of being kept in m_UpdateHistory.
        if (m_SaveLocalHistoryType == null) {
            m_SaveLocalHistoryType = new Dictionary<int, byte>();
            m_SaveLocalHistoryType.Add((int)ClubChat.chat, 0);
            m_SaveLocalHistoryType.Add((int)ClubChat.my_chat, 0);
            m_SaveLocalHistoryType.Add((int)ClubChat.sign, 0);
            m_SaveLocalHistoryType.Add((int)ClubChat.leave, 0);
            m_SaveLocalHistoryType.Add((int)ClubChat.kick, 0);
        }

        //UpdateHistory 리스트 확인
        if (m_UpdateHistory == null) { m_UpdateHistory = new List<ClubHistoryInfo>(); }

        //데이터
        m_ServerTime = club_node["server_time"].AsDateTime;
        // SetHistory fills listNewLocalHistory, which AppendNewHistory then writes out and clears,
        // so this order matters.
        SetHistory(history_node);
        AppendNewHistory(m_ServerTime);

        Singleton<DataManager>.Instance.Save(DataKey.Historyclub, club_node["club_idx"].Value);
        Singleton<DataManager>.Instance.Save(DataKey.LastHistoryDate, club_node["server_time"].Value);

        m_Club_idx                  = club_node["club_idx"].Asulong;
        m_ClubPoint                 = club_node["point"].AsInt;
        m_GoalCount                 = club_node["goal_count"].AsInt;
        m_RequestCookieTime         = club_node["remain_request_time"].AsInt;
        // Starts closed; SetOvenEventData replaces the value when an oven node is present.
        m_IsClubOven                = false;   //이벤트 디비서버 처리완료되면 받아오도록   

        
        m_ClubPointLabel.text       = m_ClubPoint.ToString();
        m_ClubMark.spriteName       = SpriteName.ClubMark(club_node["mark"].AsInt);
        m_ClubNameLabel.text        = club_node["club_name"].Value;   
        m_RemainOvenLabel.SetActive(true);
        m_RemainRequestLabel.SetActive(true);       
       
        //오븐이벤트
        SetOvenEventData(oven_node);

        //소유 오븐, 쿠키요청 초기화
        UpdateOvenTimeLabel(ref m_RemainOvenTime, null);
        // The label update also decrements, so a remain_request_time of 30 first shows 29 seconds.
        UpdateTimeLabel(ref m_RequestCookieTime);        

    }

    /// <summary>
    /// A null node clears the event data; otherwise every event field is rebuilt from the node. The
    /// goal label is refreshed in both cases.
    /// </summary>
    public void SetOvenEventData(JSONNode node) {

        if (node != null) {
            if (m_OvenEventData == null) {
                m_OvenEventData = new OvenEvent();
            }

            // goal_count overrides the club value only when the event node carries it.
            if (node["goal_count"] != null) {
                m_GoalCount = node["goal_count"].AsInt;
            }
            m_IsClubOven            = node["isOpenOven"].AsBool;
            m_OvenEventData.begin   = node["begin_date"].AsDateTime;
            m_OvenEventData.end     = node["end_date"].AsDateTime;
            m_OvenEventData.rewardEnd = node["reward_end_date"].AsDateTime;       
            m_OvenEventData.maxStackCount = node["max_goal_point"].AsInt; 


            // Reads goal_point_1, goal_point_2 and so on, one for each slot of the goal array.
            for (int i = 0; i < m_OvenEventData.goal.Length; ++i) {
                m_OvenEventData.goal[i] =  node[string.Format("goal_point_{0}", i + 1)].AsInt;
            }
            
            TimeSpan remainTime;
            DateTime serverTime = node["server_time"].AsDateTime;
            //현재 보상기간인지 확인하여 가능하다면 타이머 갱신
            if (node["oven_event_state"].AsInt == 2) {
                m_OvenEventData.isRewardTime = true;
                remainTime = m_OvenEventData.rewardEnd - serverTime;
            } else {
                m_OvenEventData.isRewardTime = false;
                remainTime = m_OvenEventData.end - serverTime;
            }

            // Re-arms UpdateOvenEventState so the next time the countdown reaches zero it can
            // request fresh event data.
            m_isEventUpdate = false;
            m_RemainOvenLabel.SetActive(true);
            // Fractions are truncated: a span of 90.7 seconds becomes 90.
            m_RemainOvenTime = (int)remainTime.TotalSeconds;

            UpdateOvenTimeLabel(ref m_RemainOvenTime, null);
            ChangeClubOvenOpen();

        } else {
            m_OvenEventData = null;
        }

        UpdateGoalPointLabel();
    }

    /// <summary>
    /// 클럽 히스토리 셋팅
    /// idx 검증을 통하여 뷰에 아이템넣거나 빠꾸
    /// </summary>
    /// <param name="node"></param>
    private void SetHistory(JSONNode node) {

        //UpdateHistory 제거
        for (int i = 0; i < m_UpdateHistory.Count; i++) {
            // Removes the entries from the last load that are not saved locally, so this response
            // adds them again through AddHistory instead of merging into the old objects.
            AccountManager.RemoveDicHistory(m_UpdateHistory[i].idx);
        }
        m_UpdateHistory.Clear();

        ClubHistoryInfo history;
        // An empty node adds nothing and leaves m_UpdateHistory cleared.
        for (int i = 0; i < node.Count; ++i) {
            history = new ClubHistoryInfo(node[i]);
            AddHistory(history);

            //이벤트 타입 걸러내기
            if (m_SaveLocalHistoryType.ContainsKey(history.contentType)) {
                AccountManager.club.listNewLocalHistory.Add(node[i]);
            } else {
                m_UpdateHistory.Add(history);
            }
        }

        //센드 아이템, UP버튼생성
        if (0 < AccountManager.club.dicHistory.Count) {
            m_HistoryView.InitPosition(AccountManager.club.dicHistory);
            m_HistoryView.OpenScroll();
        }
    }

    /// <summary>
    /// 업데이트 내용추가시 확인해보기
    /// </summary>
    /// 
    public void AddUpdateHistory(ClubHistoryInfo history) {

        // For types not saved locally, at most one pending request per sender is kept. An earlier
        // request entry from the same sender is dropped before the new history is appended; for
        // example, sender 5's old request is replaced by sender 5's next entry.
        if(!m_SaveLocalHistoryType.ContainsKey(history.contentType))
         {
            int index = m_UpdateHistory.FindIndex(a => {
                bool req = a.contentType == (int)ClubChat.request;
                bool sender = a.senderIdx.CompareTo(history.senderIdx) == 0;
                return req && sender;
            });

            if (-1 < index) {
                m_UpdateHistory.RemoveAt(index);
            }
            m_UpdateHistory.Add(history);
        }
        
    }

    /// <summary>
    /// Does nothing and touches no file when no local history is queued.
    /// </summary>
    private void AppendNewHistory(DateTime serverTime) {
        if (AccountManager.club.listNewLocalHistory.Count == 0) {
            return;
        }

        // The file name is derived from the server time; an existing file is appended to, and a
        // new one is created and registered with AccountManager.
        int histfileName = AccountManager.GetHistoryFileName(serverTime);
        StreamWriter writer;

        if (AccountManager.FindHistoryFile(histfileName)) {
            writer = File.AppendText(string.Format("{0}/{1}.txt", StaticData.club_history_path, histfileName));
        } else {            
            writer = File.CreateText(string.Format("{0}/{1}.txt", StaticData.club_history_path, histfileName));
            AccountManager.AddNewHistoryFile(histfileName);
        }

        for (int i = 0; i < AccountManager.club.listNewLocalHistory.Count; ++i) {
            // Each queued JSON node becomes one text line.
            writer.WriteLine(AccountManager.club.listNewLocalHistory[i].ToString());            
        }
        writer.Close();

        // Clearing prevents the same entries from being written again on the next SetInfo.
        AccountManager.club.listNewLocalHistory.Clear();
    }

    /// <summary>
    /// Returns true only when the idx is new, its type is one the view accepts, and ExistClub
    /// reports true. A known idx is merged through Update without TransformType or Execute.
    /// </summary>
    public bool AddHistory(ClubHistoryInfo history, bool execute = false) {
        bool result = false;
        ClubHistoryInfo info = null;
        if (!AccountManager.club.TryGetValue(history.idx, out info)) {
            // Runs before Execute and IsAddHistoryType, so both see the shifted type for own
            // messages.
            TransformType(history);
            // Side effects run even for types the view does not list.
            if (execute) { Execute(history); }
            if (IsAddHistoryType(history)) {
                AccountManager.club.AddClubHistory(history.idx, history);
                m_LastHistory = history.idx;
                result = AccountManager.club.ExistClub();
            }
        } else {
            info.Update(history);
        }
        return result;
    }

    public bool IsAddHistoryType(ClubHistoryInfo history) {
        return m_HistoryView.IsAddHistoryType(history.contentType);
    }

    public void AddHistoryView(ClubHistoryInfo history) {
        m_HistoryView.AddNewItem(AccountManager.club.dicHistory, history);
        m_HistoryView.FocusRecentItem();
    }

    public void ResetHistory() {
        m_HistoryView.ResetHistory();
    }

    /// <summary>
    /// Ignores unknown idx values. The row is removed once the supply count reaches the maximum;
    /// for example, with a maxSupportCount of 3, a setCount of 3 removes it.
    /// </summary>
    public void UpdateHistory(ulong historyIdx, ushort type, int setCount) {

        ClubHistoryInfo historyInfo;
        if (AccountManager.club.TryGetValue(historyIdx, out historyInfo)) {
            historyInfo.supplyCount = setCount;
            m_HistoryView.UpdateItem(historyInfo, type);

            //쿠키아이디 0이아니라 아예 최대치 보급하면 히스토리 없애기
            if (setCount >= historyInfo.maxSupportCount) {
                m_HistoryView.RemoveItem(historyIdx);
            }
        }     
    }

    /// <summary>
    /// 강퇴당한사람 리스트 업데이트
    /// </summary>
    /// <param name="senderNickName"></param>
    public void RemoveHistory(string senderNickName) {

        // Removes only the first pending request from that nickname, from both the view and
        // m_UpdateHistory.
        int index = m_UpdateHistory.FindIndex(a => {
            bool req = a.contentType == (int)ClubChat.request;
            bool sender = a.senderNickname.CompareTo(senderNickName) == 0;
            return req && sender;
        });

        if (-1 < index) {
            m_HistoryView.RemoveItem(m_UpdateHistory[index].idx);
            m_UpdateHistory.RemoveAt(index);
        }
    }

    /// <summary>
    /// 공지방에 히스토리 내용 추가 했고 클럽 정보 돌아왔을 때 실행
    /// </summary>
    /// <param name="history"></param>
    private void Execute(ClubHistoryInfo history) {
        // content is comma-separated; for kick, leave and authority the first field is a nickname,
        // and for authority the second is the new level parsed with int.Parse.
        List<string> splitParam = Utility.GetSplit<string>(history.content, ',');
        switch (history.contentType) {
            case (int)ClubChat.my_request:
                // Restarts the request cooldown from the configured length and shows the label.
                m_RequestCookieTime = (int) StaticData.club_request_cookie_time;
                m_RemainRequestLabel.SetActive(true);
                UpdateTimeLabel(ref m_RequestCookieTime);
                break;
            case (int)ClubChat.request: break;
            case (int)ClubChat.kick:
                // If the current user is the one kicked, the club is dropped; otherwise that
                // member's pending request is removed.
                if (splitParam[0].CompareTo(AccountManager.nick_name) == 0) {
                    DisappearClub(ErrorType.STATUS_KICK_CLUB);
                } else {
                    RemoveHistory(splitParam[0]);	//쿠키요청 리스트 업데이트
                }
                break;
            case (int)ClubChat.leave:
                if (splitParam[0].CompareTo(AccountManager.nick_name) == 0) {
                    SocialPanel.LeaveClubSuccessCommand();
                } else {
                    RemoveHistory(splitParam[0]);	//쿠키요청 리스트 업데이트
                }
                break;
            case (int)ClubChat.sign: break;
            case (int)ClubChat.authority:
                if (splitParam[0].CompareTo(AccountManager.nick_name) == 0) {
                    // The user's own authority is updated before the info panel is told about the
                    // change.
                    AccountManager.club.authority = int.Parse(splitParam[1]);
                }
                ChangeAuthority(splitParam[0], int.Parse(splitParam[1]));
                break;
            case (int)ClubChat.breakup: 
                // For breakup, the sender is compared instead of the content: the sender resets
                // locally, and other members see the club disappear.
                if(history.senderNickname.CompareTo(AccountManager.nick_name) == 0) {
                    AccountManager.ResetClubInfoAndCloseSocket();
                } else {
                    DisappearClub(ErrorType.STATUS_BREAKUP_CLUB);
                }
                break;
        }
    }

    /// <summary>
    /// Lists are refreshed only when a SocialPanel exists; the error message appears for each of
    /// the club and info panels that is active, so it can show twice. KickClub runs in every case.
    /// </summary>
    public void DisappearClub(ErrorType msg) {

        SocialPanel sPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

        if (sPanel) {

            ClubListPanel cPanel = SingletonObject<UIManager>.Instance.GetPanel<ClubListPanel>(UIKey.Club_list_Panel);
            if (cPanel) {
                cPanel.ResetList();
            }

            //클럽정보로 솟팀멈버 정보를 보여줄 경우 예외사항 생김, 예외처리
            ClubPanel club = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
            if (club != null && club.gameObject.activeInHierarchy) {
                SocialPanel.GetClubListSuccessCommand();
                SingletonObject<SystemManager>.Instance.CallErrorMessage(msg);
            }

            //클럽정보로 솟팀멈버 정보를 보여줄 경우 예외사항 생김, 예외처리
            ClubInfoPanel info = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
            if (info != null && info.gameObject.activeInHierarchy) {                
                SocialPanel.GetClubListSuccessCommand();
                SingletonObject<SystemManager>.Instance.CallErrorMessage(msg);
            }
        }

        AccountManager.KickClub();        
    }

    public void ChangeAuthority(string nickName, int authority) {
        ClubInfoPanel clubInfoPanel = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
        if (clubInfoPanel && clubInfoPanel.gameObject.activeInHierarchy) {
            clubInfoPanel.ChangeAuthority(nickName, authority);
        }
    }

    public void RemoveHistory(ulong idx) {
        m_HistoryView.RemoveItem(idx);
    }

    /// <summary>
    /// Once a second, both timers are lowered; only the oven timer gets a callback for when it
    /// reaches zero. One WaitForSeconds is reused.
    /// </summary>
    private IEnumerator UpdateTime() {

        WaitForSeconds wait = new WaitForSeconds(1f);
        while (true) {            
            UpdateOvenTimeLabel(ref m_RemainOvenTime, UpdateOvenEventState);
            UpdateTimeLabel(ref m_RequestCookieTime);           
            yield return wait;
        }

    }

    /// <summary>
    /// Once remain goes below zero the label is hidden and remain is clamped: 0 becomes -1, then 0
    /// and hidden, while 1 becomes 0 and still shows.
    /// </summary>
    private void UpdateTimeLabel(ref int remain) {
        remain -= 1;
        
        if (remain < 0) {
            m_RemainRequestLabel.SetActive(false);
            remain = 0;
        } else {
            m_RemainRequestLabel.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetLanguage("last_time"), Utility.castDayRestLanguage(remain, false));
        }
    }

    /// <summary>
    /// The countdown runs even without event data. With remain at 0, it drops to -1 and is clamped
    /// back to 0, so the not-exist text is kept and func is called.
    /// </summary>
    private void UpdateOvenTimeLabel(ref int remain, Action func) {

        string title = string.Empty;

        //오븐정보가 null이치만 시간 처리는 가능
        if(m_OvenEventData == null) {
            m_RemainOvenLabel.text = Singleton<DataManager>.Instance.GetLanguage("event_not_exist");
        } else {
            title = m_OvenEventData.isRewardTime ? 
                Singleton<DataManager>.Instance.GetLanguage("reward_time_expire") :
                Singleton<DataManager>.Instance.GetLanguage("event_time_expire");
        }

        remain -= 1;
        if (remain < 0) {            
            remain = 0;
            // Fires on every tick while the timer sits at zero; UpdateOvenEventState's flag limits
            // it to one request.
            if (func != null) { func(); }
        } else {
            m_RemainOvenLabel.text = string.Format("{0} : {1}", title, Utility.castDayRestLanguage(remain, false));
        }
    }

    //오븐활성화
    private void ChangeClubOvenOpen() {
        // Exactly one of the open and closed oven buttons is active.
        if (!m_IsClubOven) {   
            m_ClubOvenBtn.SetActive(false);
            m_ClubOvenCloseBtn.SetActive(true);            
        } else {            
            m_ClubOvenBtn.SetActive(true);
            m_ClubOvenCloseBtn.SetActive(false);
        }
    }

    public void SetIsClubOven(bool b) {
        m_IsClubOven = b;
        this.ChangeClubOvenOpen();
    }

    /// <summary>
    /// Both arguments are deltas; the point total is clamped at zero, the goal count is not.
    /// </summary>
    private void UpdateClubPointAndRefresh(int clubPoint, int goalPoint) {
        m_ClubPoint += clubPoint;
        if (m_ClubPoint < 0) {
            m_ClubPoint = 0;
        }
        m_GoalCount += goalPoint;
        m_ClubPointLabel.text = m_ClubPoint.ToString();
        UpdateGoalPointLabel();
    }

    /// <summary>
    /// GoalCount 갱신
    /// </summary>
    private void UpdateGoalPointLabel() {
        
        // With no event, the lock is shown, the slider is emptied and the first-level sprite
        // img_club_s1 is used.
        if(m_OvenEventData == null) {
            GoalCountActiveLock(true);
            m_RemainOvenLabel.text = Singleton<DataManager>.Instance.GetLanguage("event_not_exist");
            m_OvenSlider.value = 0;
            SetOvenSprite(GetStackOvenType(0));
            return;
        }

        int stackNumber = 0;
        int total = 0;
        int val = 0;
        // Goals are cumulative thresholds. With goals 10, 20, 30, a max stack of 3 and a goal
        // count of 25: after i=0 the total is 10 and val is 10, and at i=1 the total is 30, which
        // exceeds 25, so the loop stops at stack 1. The slider is then (25-10)/20 = 0.75 and the
        // label reads 15/20.
        for (int i = 0; i < m_OvenEventData.goal.Length && i < m_OvenEventData.maxStackCount; ++i) {            
            total += m_OvenEventData.goal[i];            
            stackNumber = i;

            if (m_GoalCount < total) {
                break;
            } else {
                // The last stack's goal is never added to val, so progress in the top stack keeps
                // growing toward 1. A goal count of 60 with those goals gives (60-30)/30 = 1,
                // which shows max.
                if (i < m_OvenEventData.maxStackCount - 1) {
                    val += m_OvenEventData.goal[i];
                }
            }
        }
       

        SetOvenSprite(GetStackOvenType(stackNumber));

        //스택 수가 0 이상이고 보상기간이 아닐때
        if (0 <= stackNumber && !m_OvenEventData.isRewardTime) {
            GoalCountActiveLock(false);
        } else {
            GoalCountActiveLock(true);
        }

        m_MaxGoalCount = m_OvenEventData.goal[stackNumber];

        // A zero goal for the stack counts as full.
        if (0 < m_MaxGoalCount) {
            m_OvenSlider.value = (float)(m_GoalCount - val) / (float)m_MaxGoalCount;
        } else {
            m_OvenSlider.value = 1;
        }
        

        if (1 <= m_OvenSlider.value) {
            m_ClubGoalCountLabel.text = Singleton<DataManager>.Instance.GetLanguage("max");
        }else{
            m_ClubGoalCountLabel.text = string.Format("{0}/{1}", (m_GoalCount - val), m_MaxGoalCount);
        }
    }

    private void SetOvenSprite(string name) {
        m_ClubActiveOvenLevel.spriteName = name;
        m_ClubInactiveOvenLevel.spriteName = name;
    }

    private string GetStackOvenType(int stackCount) {
        // Stack numbers start at zero, while sprite names start at one; stack 1 gives img_club_s2.
        string result = string.Format("img_club_s{0}", stackCount + 1);
        return result;
    }

    private void GoalCountActiveLock(bool active) {
        m_ClubGoalCountLock.SetActive(active);
    }

    /// <summary>
    /// 사용중인 패널에서 시간이 0이되면 시간연장한 이벤트 정보 요청
    /// 보상기간일 때 만료기간이 시간초로 표시되는데 실제 보상기간이 아니므로
    /// 보상기간 만료되면 이벤트 정보 다시 받아오기
    /// </summary>
    private void UpdateOvenEventState() {
        // Sends one request per event cycle; the flag is cleared again in SetOvenEventData.
        if (!m_isEventUpdate) {
            Singleton<NetworkManager>.Instance.GetClubOvenEventData();
            m_isEventUpdate = true;
        }
    }

    /// <summary>
    /// The gold animation starts at the history row's vertical position, with x fixed at 20.
    /// </summary>
    public void GetSupportCookieGold(ulong history_idx, int gold) {

        float y = m_HistoryView.GetPositionY(history_idx);
        AccountManager.SetandAnimationGold(AccountManager.gold + gold, new Vector3(20, y, 0), false);
    }

    /// <summary>
    /// 버튼 : 클럽정보 요청
    /// </summary>
    /// <param name="go"></param>
    private void PressInfoBtn(GameObject go) {
       
        // Uses the account's club idx, while the oven button uses m_Club_idx from the panel data.
        Singleton<NetworkManager>.Instance.getClubInfo(AccountManager.club.idx);
    }

    private void PressClubOvenBtn(GameObject go) {
        Singleton<NetworkManager>.Instance.getClubOven(m_Club_idx);
    }

    /// <summary>
    /// 버튼 : 쿠키요청 열기
    /// </summary>
    /// <param name="go"></param>
    private void PressRequestCookieBtn(GameObject go) {        
        if (m_RequestCookieTime <= 0) {            
            SingletonObject<UIManager>.Instance.OpenPanel(UIKey.popup_request_cookie);
        } else {
            SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(Singleton<DataManager>.Instance.GetLanguage("cookie_request_limit"));
        }
    }

    /// <summary>
    /// 버튼 : 채팅시작 
    /// </summary>
    /// <param name="go"></param>
    private void PressChatBtn(GameObject go) {
        // The keyboard result is read later by the virtualKeyboard coroutine once done is set.
        m_virtualKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
    }

    /// <summary>
    /// Android only, through JNI. The height is the screen height minus the visible frame height
    /// plus 80, then halved; for example, with a 1920 screen and a 1200 visible frame,
    /// (1920-1200+80)*0.5 = 400. Values that are not positive return 0.
    /// </summary>
    public int GetKeyboardSize() {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
            AndroidJavaObject unityClass = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject view = unityClass.Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
            using (AndroidJavaObject Rct = new AndroidJavaObject("android.graphics.Rect")) {
                view.Call("getWindowVisibleDisplayFrame", Rct);

                int keyboardHeight = Screen.height - Rct.Call<int>("height") + 80;

                if (0 < keyboardHeight) {
                    keyboardHeight = (int)(keyboardHeight * 0.5f);
                } else {
                    keyboardHeight = 0;
                }

				return keyboardHeight;
            }
        }
    }

    /// <summary>
    /// Waits one frame, then polls the keyboard every frame while the flag is set. Trimmed,
    /// non-empty text is sent as chat, and the keyboard reference is cleared so the same text is
    /// not sent twice.
    /// </summary>
    private IEnumerator virtualKeyboard() {

        yield return null;

        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        
        int anchorValue = 0;
        int scrollviewValue = 0;
        bool visible = false;
        
        int size = 0;

        string chatStr = string.Empty;

        while (m_CoroutineFlag) {

            if(m_virtualKeyboard != null && m_virtualKeyboard.done) {
                chatStr = m_virtualKeyboard.text.Trim();
                Debug.Log(chatStr);
                if (!string.IsNullOrEmpty(chatStr)) {
                    // Longer text is cut to its first 60 characters; a 75-character message loses
                    // its last 15.
                    if (60 < chatStr.Length) {
                        chatStr = chatStr.Remove(60);
                    }
                    Singleton<ClientMGR>.Instance.PushClubMessage(ClubChat.chat, chatStr);
                }
                m_virtualKeyboard = null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The scroll view moves relative to its current y, while the anchor offsets are set as
    /// absolute values.
    /// </summary>
    private void SetVirtualKeyboardScreen(UISprite anchor, int anchorPos, int scrollviewPos) {
        m_HistoryView.transform.localPosition = new Vector3(0, m_HistoryView.transform.localPosition.y + scrollviewPos, 0);
        anchor.topAnchor.absolute = anchorPos;
        anchor.bottomAnchor.absolute = anchorPos;

        m_Anchor.topAnchor.absolute = anchorPos;
        m_Anchor.bottomAnchor.absolute = anchorPos;
    }

    /// <summary>
    /// Puts the SocialPanel anchor and this panel's anchor back to zero offsets.
    /// </summary>
    private void ResetAnchor() {
        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

        panel.m_Anchor.topAnchor.absolute = 0;
        panel.m_Anchor.bottomAnchor.absolute = 0;

        m_Anchor.topAnchor.absolute = 0;
        m_Anchor.bottomAnchor.absolute = 0;
    }

    /// <summary>
    /// The input field and the chat and request buttons are shown in turn, never together.
    /// </summary>
    private void PopupKeyBoard(bool active) {
        m_ChatInputField.SetActive(active);
        m_ClubChatBtn.SetActive(!active);
        m_RequestBtn.SetActive(!active);

        Debug.Log("PopupKeyBoard : " + active);
    }
}
