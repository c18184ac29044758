/*
 * Runs the social screen. The screen has a friends tab, a messages tab, a club tab and a
 * create-or-manage-club tab, and it shows one sub-panel at a time through UIManager. m_CurUIKey
 * records the open sub-panel, and every switch closes it, reassigns it and opens the new one.
 * m_PreTab remembers which tab SetPreTab restores. The static Command methods are entry points for
 * other code: each looks up the live SocialPanel and acts only if it exists, although shared
 * DataManager counters and account club state change either way. The panel also holds a pending
 * friendship match (m_MatchInfo, m_isMatching) and a pending club invite (m_InviteClubInfo), and
 * ShowPanel replays whichever popup is waiting.
 */
using UnityEngine;
using SimpleJSON;

public class SocialPanel : BasePanel
{
    [SerializeField]
    private GameObject m_FriendsBtn;
    [SerializeField]
    private GameObject m_MessageBtn;
    [SerializeField]
    private GameObject m_ClubBtn;
    [SerializeField]
    private GameObject m_MakeClubBtn;
    public int[] m_NewCount;
    /// <summary>
    /// Badge labels for the first two SOCIAL counters; UpdateNewCount writes indices 0 and 1, so at
    /// least two are needed.
    /// </summary>
    public UILabel[] m_NewCountLabel;
    /// <summary>
    /// Both entries always receive the same text from ClubChangeAuthority.
    /// </summary>
    public UILabel[] m_ClubTabLabel;
    [SerializeField]
    private UIToggle[] m_Toggles;
    [SerializeField]
    private FriendshipMatch m_MatchingPanel;
    [SerializeField]
    private ClubInvite m_ClubInvitePanel;
    public UISprite m_Anchor;
    /// <summary>
    /// ShowPanel replays the request popup for Request and the accept popup for Recive; only moving
    /// to Recive or None changes the badge counts.
    /// </summary>
    public enum State
    {
        None = 0,
        Request,
        Recive,
    }
    private State m_isMatching = State.None;
    /// <summary>
    /// Stays null until a SetInfoMatching overload runs; GetMatchUserName reads it without a check,
    /// so a match must be stored first.
    /// </summary>
    matchingInfo m_MatchInfo;
    private ulong m_FriendIdx;
    [HideInInspector]
    public UIKey m_CurUIKey;
    /// <summary>
    /// Tab restored by SetPreTab. Set to 0 or 1 by the friends and message buttons, 2 by club list
    /// and club panel success, and 3 by create or manage.
    /// </summary>
    private int m_PreTab = 0;

    private GameObject[] m_ToggleNormal;

    /// <summary>
    /// Created in Awake; its IsActive flag lets only one invite be held at a time.
    /// </summary>
    private InviteClubInfo m_InviteClubInfo;

    /// <summary>
    /// 헤더 알림
    /// </summary>
    /// <param name="index"></param>
    /// <param name="value"></param>
    public static void IncrementNewCountCommand(int index, int value = 1)
    {
        // The shared counter is updated even when the panel does not exist, so ShowPanel shows the
        // right badge later. value may be negative, as SetMatchState passes -1.
        Singleton<DataManager>.Instance.m_NewCountList[(int)UITYPE.SOCIAL][index] += value;

        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// Overwrites the counter instead of adding to it; with the default, the badge becomes 1
    /// whatever it was.
    /// </summary>
    public static void SetNewCountCommand(int index, int value = 1)
    {
        Singleton<DataManager>.Instance.m_NewCountList[(int)UITYPE.SOCIAL][index] = value;

        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (panel)
        {
            panel.UpdateNewCount();
        }
    }

    /// <summary>
    /// 클럽 끌어왔다.
    /// </summary>
    public static void ClubPanelSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            // Selecting toggle 2 and storing 2 in m_PreTab makes a later SetPreTab return to the
            // club tab.
            socialPanel.ChangeTab(2);

            socialPanel.m_PreTab = 2;
            SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
            socialPanel.m_CurUIKey = UIKey.Club_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
        }
    }

    public static void ClubChangeAuthorityCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            // Refreshes the two club tab labels to match the account's current authority.
            socialPanel.ClubChangeAuthority();
        }
    }

    public static void ClubCreateSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            socialPanel.ChangeTab(2);
            SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
            socialPanel.m_CurUIKey = UIKey.Club_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
        }

        // Runs even when no SocialPanel exists, so the club panel's history is reset whenever it
        // has been created.
        ClubPanel clubPanel = SingletonObject<UIManager>.Instance.GetPanel<ClubPanel>(UIKey.Club_Panel);
        if (clubPanel)
        {
            clubPanel.ResetHistory();
        }
    }

    public static void GetClubSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            // Opens club info without touching the toggles or m_PreTab.
            SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
            socialPanel.m_CurUIKey = UIKey.Club_info_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
        }
    }

    public static void GetClubListSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            socialPanel.m_PreTab = 2;
            SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
            socialPanel.m_CurUIKey = UIKey.Club_list_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
        }

    }

    public static void ChangeClubListTabCommand()
    {
        ClubListPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubListPanel>(UIKey.Club_list_Panel);
        if (panel)
        {
            // Resets the list before reopening it; GetClubListSuccessCommand then swaps the list
            // panel in as the current sub-panel.
            panel.ResetList();
        }

        GetClubListSuccessCommand();
    }

    public static void LeaveClubSuccessCommand()
    {
        // Account club data is cleared and the socket closed whether or not the panel exists; only
        // the info panel update depends on it.
        AccountManager.ResetClubInfoAndCloseSocket();

        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            ClubInfoPanel clubInfo = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
            if(clubInfo)
                clubInfo.LeaveClub();
        }
    }

    public static void ManageClubSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            socialPanel.m_PreTab = 3;
            SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
            socialPanel.m_CurUIKey = UIKey.Club_Manage_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
        }
    }

    public static void BreakupClubSuccessCommand()
    {
        SocialPanel socialPanel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (socialPanel)
        {
            ClubListPanel clubList = SingletonObject<UIManager>.Instance.GetPanel<ClubListPanel>(UIKey.Club_list_Panel);
            if (clubList)
                clubList.ResetList();

            // From club info or the club panel the view falls back to the club list. If the
            // account is still master it goes to the create panel. In any other case the current
            // sub-panel is kept.
            if (socialPanel.m_CurUIKey == UIKey.Club_info_Panel || socialPanel.m_CurUIKey == UIKey.Club_Panel)
            {
                SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
                socialPanel.m_CurUIKey = UIKey.Club_list_Panel;
                SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
            }
            else if (AccountManager.club.authority == (byte)Authority.MASTER)
            {
                SingletonObject<UIManager>.Instance.InactivatePanel(socialPanel.m_CurUIKey);
                socialPanel.m_CurUIKey = UIKey.Club_Create_Panel;
                SingletonObject<UIManager>.Instance.OpenPanel(socialPanel.m_CurUIKey, null);
            }
        }
    }

    public static void CancelInviteCommand()
    {
        SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);
        if (panel)
        {
            panel.CancleInvite();
        }
    }

    void Awake()
    {
        // 클릭
        UIEventListener.OnClickEvent(m_FriendsBtn, pressFriendsBtn);
        UIEventListener.OnClickEvent(m_MessageBtn, pressMessageBtn);
        UIEventListener.OnClickEvent(m_ClubBtn, pressClubBtn);
        UIEventListener.OnClickEvent(m_MakeClubBtn, pressCreateClubBtn);

        m_CurUIKey = UIKey.FriendsPanel;

        // Must exist before ShowPanel, SetInfoInviteClub or CancleInvite read IsActive.
        m_InviteClubInfo = new InviteClubInfo();

        m_ClubBtn.SetActive(true);
        m_MakeClubBtn.SetActive(true);
    }

    void pressFriendsBtn(GameObject go)
    {
        m_PreTab = 0;
        SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
        // The club intro panel is opened without becoming m_CurUIKey, so tab buttons close it
        // separately.
        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.club_intro_panel);
        m_CurUIKey = UIKey.FriendsPanel;
        SingletonObject<UIManager>.Instance.OpenPanel(m_CurUIKey, null);
    }

    void pressMessageBtn(GameObject go)
    {
        m_PreTab = 1;
        SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.club_intro_panel);
        m_CurUIKey = UIKey.MessagePanel;
        SingletonObject<UIManager>.Instance.OpenPanel(m_CurUIKey, null);
    }

    void pressClubBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.club_intro_panel);
        
        // Below the join level the intro panel opens in join mode and the current sub-panel
        // closes, but m_CurUIKey still names the closed panel. If CreatePanel returns nothing, the
        // normal club flow runs instead.
        if (AccountManager.level < StaticData.club_join_level)
        {
            ClubIntro panel = SingletonObject<UIManager>.Instance.CreatePanel<ClubIntro>(UIKey.club_intro_panel);
            if (panel)
            {
                panel.OpenJoin();

                SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
                return;
            }
        }

        // With club idx 0, a kicked or disbanded status shows an error message in place of the
        // club list.
        if (AccountManager.club.idx == 0)
        {
            if (AccountManager.club.status == ClubState.Kick)
            {
                SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_KICK_CLUB);
            }
            else if (AccountManager.club.status == ClubState.Breakup)
            {
                SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_BREAKUP_CLUB);
            }
            else
            {
                ChangeClubListTabCommand();
                SingletonObject<UIManager>.Instance.OpenPanel(UIKey.Club_list_Panel, null);
            }
        }
        else
        {
            // With a nonzero club idx only a network request is sent here; no sub-panel is
            // switched in this method.
            Singleton<NetworkManager>.Instance.getClubLobby(AccountManager.club.idx);
        }
    }

    void pressCreateClubBtn(GameObject go)
    {
        SingletonObject<UIManager>.Instance.InactivatePanel(UIKey.club_intro_panel);

        // Same gate as pressClubBtn but against the creation level, opening the intro panel in
        // create mode.
        if (AccountManager.level < StaticData.club_create_level)
        {
            ClubIntro panel = SingletonObject<UIManager>.Instance.CreatePanel<ClubIntro>(UIKey.club_intro_panel);
            if (panel)
            {
                panel.OpenCreate();

                SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
                return;
            }
        }

        // Non-masters get the create panel; masters get the manage panel, and these match the
        // labels set in ClubChangeAuthority.
        if (AccountManager.club.authority != (byte)Authority.MASTER)
        {
            SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);

            m_CurUIKey = UIKey.Club_Create_Panel;
            SingletonObject<UIManager>.Instance.OpenPanel(m_CurUIKey, null);

            m_PreTab = 3;
        }
        else
        {
            ClubManagerPanel manaPanel = SingletonObject<UIManager>.Instance.CreatePanel<ClubManagerPanel>(UIKey.Club_Manage_Panel);
            if (manaPanel == null)
            {
                Debug.Log("club_manage_panel이 없다.");
            }
            else
            {
                // IsChange decides whether manage data is fetched again for this club idx or the
                // already created panel is shown directly through ManageClubSuccessCommand.
                if (manaPanel.IsChange(AccountManager.club.idx))
                    Singleton<NetworkManager>.Instance.getManageClub(AccountManager.club.idx);
                else
                    ManageClubSuccessCommand();
            }
        }
    }

    void OnDisable()
    {
        // Hides the match popup and the current sub-panel so neither stays visible after the
        // social panel is disabled.
        m_MatchingPanel.gameObject.SetActive(false);

        SingletonObject<UIManager>.Instance.InactivatePanel(m_CurUIKey);
    }

    public override void ShowPanel(System.Action action)
    {
        base.ShowPanel(null);


        // Every show starts on the friends tab, whatever m_PreTab holds.
        m_CurUIKey = UIKey.FriendsPanel;
        SingletonObject<UIManager>.Instance.OpenPanel(m_CurUIKey, null);

        m_Toggles[0].value = true;

        // A pending match takes priority. Its popup is replayed in the current state, while an
        // invite popup starts from begin and shows only if no match is pending.
        if (m_isMatching == State.Request)
        {
            m_MatchingPanel.SetRequestInfo(m_MatchInfo, FriendshipMatch.state.current);
        }
        else if (m_isMatching == State.Recive)
        {
            m_MatchingPanel.SetAcceptInfo(m_MatchInfo, FriendshipMatch.state.current);
        }
        else if (m_InviteClubInfo.IsActive)
        {
            m_ClubInvitePanel.SetInfo(m_InviteClubInfo, ClubInvite.state.begin);

        }

        ClubChangeAuthority();
        UpdateNewCount();
    }

    public void ClubChangeAuthority()
    {
        // Any authority other than master shows the make-club text on both labels.
        if (AccountManager.club.authority != (byte)Authority.MASTER)
        {
            m_ClubTabLabel[0].text = Singleton<DataManager>.Instance.GetLanguage("make_club");
            m_ClubTabLabel[1].text = Singleton<DataManager>.Instance.GetLanguage("make_club");
        }
        else
        {
            m_ClubTabLabel[0].text = Singleton<DataManager>.Instance.GetLanguage("manage_club");
            m_ClubTabLabel[1].text = Singleton<DataManager>.Instance.GetLanguage("manage_club");
        }
    }

    public void SetInfoInviteClub(JSONNode node)
    {
        if (node == null)
            return;

        // While one invite is active, new ones are ignored, so the first invite wins until
        // CancleInvite clears it.
        if (m_InviteClubInfo.IsActive)
        {
            return;
        }

        m_InviteClubInfo.SetInfo(node);

        // When the panel is hidden, the invite is only stored and ShowPanel displays it later.
        if (this.gameObject.activeInHierarchy)
        {
            m_ClubInvitePanel.SetInfo(m_InviteClubInfo, ClubInvite.state.begin);
        }
    }

    void SetInfoMatching(ulong idx, int type, string name, string clubName, int clubMark, string profile_id, uint medal_id)
    {
        // Reuses the existing object and overwrites its fields. If it was assigned by reference
        // through the other overload, that shared object is changed too.
        if (m_MatchInfo == null)
        {
            m_MatchInfo = new matchingInfo();
        }
        m_MatchInfo.idx = idx;
        m_MatchInfo.name = name;
        m_MatchInfo.type = type;
        m_MatchInfo.clubName = clubName;
        m_MatchInfo.clubMark = clubMark;
        m_MatchInfo.profile = profile_id;
        m_MatchInfo.medal_id = medal_id;
    }

    public void SetInfoMatching(matchingInfo match_info)
    {
        // Stores the reference as given, with no copy.
        m_MatchInfo = match_info;
    }

    public void SetRequestMatching(ulong idx, int type, string name, string clubName, int clubMark, string profile_id, uint medal_id)
    {
        // Stores the data only; the request popup appears when StartRequestMatchingAni runs, and
        // m_isMatching is not changed here.
        SetInfoMatching(idx, type, name, clubName, clubMark, profile_id, medal_id);
    }

    public void StartRequestMatchingAni()
    {
        // Does nothing while no match has been stored.
        if (m_MatchInfo != null)
            m_MatchingPanel.SetRequestInfo(m_MatchInfo, FriendshipMatch.state.begin);
    }

    public void SetAcceptMatching(matchingInfo match_info)
    {
        SetInfoMatching(match_info);

        // If the invite popup is showing, SetMatchAcceptInfo is handed to
        // Utility.CheckStopAnimationEnumerator with the invite's end animation name, not called at
        // once.
        if (m_ClubInvitePanel.gameObject.activeInHierarchy)
        {
            StartCoroutine(Utility.CheckStopAnimationEnumerator(m_ClubInvitePanel.m_Animation, m_ClubInvitePanel.GetAnimationName(ClubInvite.state.end), SetMatchAcceptInfo));
        }
        else
        {
            SetMatchAcceptInfo();
        }
    }

    void SetMatchAcceptInfo()
    {
        m_MatchingPanel.SetAcceptInfo(m_MatchInfo, FriendshipMatch.state.begin);
    }

    public void CancelAcceptMatching(bool isMatch = false)
    {
        // With an invite pending and isMatch false, the invite's begin animation is tied to the
        // accept popup's end animation, and the state drops to None, lowering both badges.
        // Otherwise only the accept animation is cancelled and the state is left as it is.
        if (m_InviteClubInfo.IsActive && !isMatch)
        {
            StartCoroutine(Utility.CheckStopAnimationEnumerator(m_MatchingPanel.m_Animation, m_MatchingPanel.GetAcceptAnimationName(FriendshipMatch.state.end), m_ClubInvitePanel.ChangeBeginAnimation));

            SetMatchState(State.None);
        }
        else
        {
            m_MatchingPanel.CancleAcceptAnimation();
        }
    }

    public void CancelRequestMatching()
    {
        m_MatchingPanel.CancelRequestAnimation();
    }

    public void InactiveMatching()
    {
        m_MatchingPanel.SetActive(false);
    }

    public override void EndPanel()
    {
        base.EndPanel();
    }

    public override void Inactivated()
    {
        // 친구창을 떠날떄는 클럽서브메뉴를 숨긴다.
        SingletonObject<UIManager>.Instance.HidePanel(UIKey.club_intro_panel);
        base.Inactivated();
    }

    public void ChangeTab(int i)
    {
        // No bounds check, so i must be a valid toggle index (0 to 3 in this class).
        m_Toggles[i].value = true;
    }

    public bool IsRequest()
    {
        return m_isMatching == State.Request;
    }

    public string GetMatchUserName()
    {
        return m_MatchInfo.name;
    }

    public void SetMatchState(State state)
    {
        // The step depends only on the new state. Recive adds 1, None subtracts 1 and Request adds
        // 0, but it still refreshes both badges. For example, Recive then None nets 0 on SOCIAL
        // index 0 and LOBBY index 1.
        int increment = 0;
        if (state == State.Recive)
            increment = 1;
        else if (state == State.None)
            increment = -1;

        SocialPanel.IncrementNewCountCommand(0, increment);
        LobbyPanel.IncrementNewCountCommand(1, increment);

        m_isMatching = state;
    }

    public State GetMatchState()
    {
        return m_isMatching;
    }
    
    public void CancleInvite()
    {
        // Clearing IsActive first lets SetInfoInviteClub accept a new invite while the end
        // animation plays.
        m_InviteClubInfo.IsActive = false;
        m_ClubInvitePanel.ChangeEndAnimation();
    }

    public void UpdateNewCount()
    {
        // Only the first two SOCIAL counters are shown, matching the two badge labels.
        for (int i = 0; i < 2; i++)
        {
            Utility.SetNewCount(m_NewCountLabel, i, Singleton<DataManager>.Instance.m_NewCountList[(int)UITYPE.SOCIAL][i]);
        }
    }

    public void SetPreTab()
    {
        // Restores the last tab chosen through the buttons or the club success commands.
        ChangeTab(m_PreTab);
    }
}
