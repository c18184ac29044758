/*
 * Displays one club's details and member roster, and turns a tap on a member into a popup menu of
 * management actions. SetInfo, reached through SetClubInfoCommand, fills the labels and a fixed
 * pool of CluberInfo slots from the server's "club" and "user" nodes. It then sorts and numbers
 * the active slots and opens the infinite scroll, which pulls slots by index through GetClubItem.
 * Later server results for authority changes, joins, leaves and kicks change the pool in place,
 * re-sort where needed and refresh the scroll. Awake must run before SetInfo because it builds the
 * pool and the popup; button presses only send NetworkManager requests, and the roster changes
 * when those results come back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class ClubInfoPanel : BasePanel
{

	/// <summary>
	/// Indices of the six popup buttons. The order must match the AddButton calls in Awake, because
	/// SetShowButton and SetButtonText address buttons by these values.
	/// </summary>
	public enum BtnType
	{ 
		Profile,
		delegation,
		Group1,
		Cluber,
		Kick,
		Match,
	}
	/// <summary>
	/// Indexes m_JoinBtn: Join is slot 0 and Leave is slot 1.
	/// </summary>
	public enum State
	{
		Join,
		Leave
	}

	[SerializeField]
	GameObject[] m_JoinBtn;	//0가입 , 1탈퇴

	[SerializeField]
	UISprite m_ClubMarkSprite;
	[SerializeField]
	UILabel m_ClubNameLabel;
	[SerializeField]
	UILabel m_CluberCountLabel;
	[SerializeField]
	UILabel m_ClubPointLabel;
	[SerializeField]
	UILabel m_DailyCookieLabel;
	[SerializeField]
	UILabel m_JoinConditionLabel;
	[SerializeField]
	UILabel m_ConturyLabel;
	[SerializeField]
	UILabel m_ClubCodeLabel;

	[SerializeField]
	UILabel m_ClubformationLabel;

    [SerializeField]
    InfScrollView m_Scroll;
    [SerializeField]
    GameObject m_infoBg;
    [SerializeField]
    GameObject m_BackBtn;

	[SerializeField]
	UISprite m_lock;

	/// <summary>
	/// Pool sized to StaticData.club_max_count in Awake. Slots are reused and marked inactive
	/// rather than removed, so the list length stays fixed after Awake.
	/// </summary>
	List<CluberInfo> m_CluberList;
	PopupButtons m_PopupBtn;

	DateTime m_ServerTime;

	string m_ClubName;
	ulong m_Club_idx;
	int m_ClubMark;
	int m_GoalCount;
	int m_ClubPoint;

	/// <summary>
	/// Shown as "count/max". JoinClub, LeaveClub and KickClub change it locally by one instead of
	/// re-reading it from the server.
	/// </summary>
	int m_ClubCount = 0;		//클럽원 카운트

	/// <summary>
	/// Search key for SearchIdx, held in a field because List.Find takes a one-argument predicate;
	/// ChangeCluberAuthority sets it right before calling Find.
	/// </summary>
	ulong find_idx;

	/// <summary>
	/// Member whose popup is open; every popup button handler acts on this member.
	/// </summary>
	CluberItem m_SelectUser = null;

	/// <summary>
	/// Time.time of the last accepted join or leave press. Both handlers share it, so a press on
	/// either button within 2.5 seconds of the last accepted press is ignored.
	/// </summary>
	float BtnTime = 0.0f;

	/// <summary>
	/// Handler for a tapped roster item. It uses GetPanel, not CreatePanel, so it acts only on a
	/// panel that already exists, and it does nothing if the item has no CluberItem component.
	/// </summary>
	public static void PopupButtonCommand(GameObject cluberItem)
	{
		ClubInfoPanel panel = SingletonObject<UIManager>.Instance.GetPanel<ClubInfoPanel>(UIKey.Club_info_Panel);
		if (panel)
		{
			CluberItem item = cluberItem.GetComponent<CluberItem>();
			if (item)
				panel.ShowPopupBtn(item);
		}
	}

	/// <summary>
	/// Server-response entry point: creates or fetches the panel, then fills it from the club-info
	/// node.
	/// </summary>
	public static void SetClubInfoCommand(JSONNode node)
	{
		ClubInfoPanel panel = SingletonObject<UIManager>.Instance.CreatePanel<ClubInfoPanel>(UIKey.Club_info_Panel);
		if (panel)
			panel.SetInfo(node);
		
	}

	void OnDisable()
	{
		// Hides the popup so that it is not still open when the panel is shown again.
		m_PopupBtn.SetActive(false);
	}
	void Awake()
	{
		m_CluberList = new List<CluberInfo>();
		for (int i = 0; i < StaticData.club_max_count; ++i)
			m_CluberList.Add(new CluberInfo());

		// 팝업버튼 미리만들기
		GameObject nPopup = SingletonObject<UIManager>.Instance.InstantiateItem("popup_buttons");
		nPopup.SetActive(true);
		m_PopupBtn = nPopup.GetComponent<PopupButtons>();

		// Reparents the popup under this panel so that it is shown and hidden together with it.
		Utility.MoveChildObject(transform, nPopup.transform, true);
		Utility.RemoveCloneByName(nPopup);

		// 버튼생성부터
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_yellow);
		// Each AddButton appends one button, so the index passed to the following SetButtonAction
		// equals the number of buttons added before it. These pairs follow BtnType order.
		m_PopupBtn.SetButtonAction(0, PressProfile);
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_yellow);
		m_PopupBtn.SetButtonAction(1, PressDelegation);
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_yellow);
		m_PopupBtn.SetButtonAction(2, PressSetAuthorityGroup1);
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_yellow);
		m_PopupBtn.SetButtonAction(3, PressSetAuthorityCluber);
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_red);
		m_PopupBtn.SetButtonAction(4, PressKickCluber);
		m_PopupBtn.AddButton(ButtonItem.ButtonColor.btn_green);
		m_PopupBtn.SetButtonAction(5, PressRequestMatchCluber);
		m_PopupBtn.ScrollHeight = 150;
		m_PopupBtn.ScrollWidth = 250;
		m_PopupBtn.ItemHeight = 50;
		// The popup stays hidden after setup until ShowPopupBtn opens it.
		nPopup.SetActive(false);

		m_Scroll.OnCreateItemObject = CreateClubItem;
		m_Scroll.OnGetItemInfo = GetClubItem;
		m_Scroll.ClickItem = ClickItem;
		// A failed Init is only logged, and the panel carries on without it.
		bool bSucessCreateScroll = m_Scroll.Init(null);
		if (bSucessCreateScroll == false)
		{
			Debug.Log("club Info Paenl 스크롤 뷰 생성에 실패");
		}

	}

	void Start()
	{
		UIEventListener.OnClickEvent(m_JoinBtn[(int)State.Join],	PressJoinClub);
		UIEventListener.OnClickEvent(m_JoinBtn[(int)State.Leave],	PressLeaveClub);
		UIEventListener.OnClickEvent(m_BackBtn,						PressBackBtn);
		UIEventListener.OnPressEvent(gameObject, PressGameObject);
        UIEventListener.OnPressEvent(m_infoBg, PressGameObject);
	}

	GameObject CreateClubItem()
	{
		GameObject item = SingletonObject<UIManager>.Instance.InstantiateItem("Club_user_info");
		return item;
	}

	/// <summary>
	/// Data source for the scroll. It returns null when the index is past the pool or the slot is
	/// inactive. Because sorting puts active slots first, the nulls come only after the last
	/// member.
	/// </summary>
	object GetClubItem(int index)
	{
		object item = null;
		if (m_CluberList.Count <= index)
			return item;

		if (!m_CluberList[index].isActive)
			return item;

		item = m_CluberList[index];
		return item;
	}

	void ClickItem(int index) 
	{ 
	}
	/// <summary>
	/// Button texts and join/leave visibility are refreshed on every show, because the user's club
	/// and authority in AccountManager may have changed while the panel was hidden.
	/// </summary>
	public override void ShowPanel(Action action)
	{
		base.ShowPanel(action);

		SetPopupBtnLanguage();
		ChangeJoinOrLeave();

		m_Scroll.ResetPosition();
    }

	public void SetInfo(JSONNode node)
	{
		JSONNode clubInfo = node["club"];
		JSONNode cluberList = node["user"];
		// If either node is missing, nothing is changed and the previous contents remain.
		if (clubInfo == null || cluberList == null)
			return;

		m_Club_idx = clubInfo["club_idx"].Asulong;
		m_ServerTime = clubInfo["server_time"].AsDateTime;

		m_GoalCount = clubInfo["goal_count"].AsInt;
		m_ClubCount = clubInfo["club_count"].AsInt;

		m_ClubPoint = clubInfo["point"].AsInt;

		//클럽마크
		m_lock.spriteName = clubInfo["secret"].AsInt == 0 ? "btn_cookie_unlock" : "btn_cookie_lock";
		// The lock icon set just above follows "secret": 0 shows the unlocked sprite, and any
		// other value shows the locked one.
		m_ClubMarkSprite.spriteName = SpriteName.ClubMark(clubInfo["mark"].AsInt);
		m_ClubMark = clubInfo["mark"].AsInt;

		m_ClubName = clubInfo["club_name"].Value;
		//클럽이름
		m_ClubNameLabel.text = clubInfo["club_name"].Value;
		//클럽소개
		m_ClubformationLabel.text = clubInfo["explanation"].Value;

		m_ClubPointLabel.text = clubInfo["point"].Value;

		//클럽일일 후원 쿠키
		m_DailyCookieLabel.text = clubInfo["support_count"].Value;

		//가입조건
		m_JoinConditionLabel.text = clubInfo["join_condition"].Value;

		//국가
		m_ConturyLabel.text = Singleton<DataManager>.Instance.GetLanguage(clubInfo["region"].Value);

		// The count comes from the server's club_count, not from the number of user entries
		// received.
		m_CluberCountLabel.text = string.Format("{0}/{1}", clubInfo["club_count"].AsInt, StaticData.club_max_count);

		//코드
		m_ClubCodeLabel.text = string.Format("#{0}", clubInfo["identify_code"].Value);

		// Copies at most as many entries as the pool holds; any extra entries are dropped. While
		// copying, the local user's row updates AccountManager.club.authority, which
		// ChangeJoinOrLeave and ShowPopupBtn read later.
		for (int i = 0; i < cluberList.Count && i < m_CluberList.Count; ++i)
		{
			m_CluberList[i].SetInfo(i, m_Club_idx, m_ClubMark, cluberList[i]);
			if (cluberList[i]["user_idx"].Asulong == AccountManager.user_idx)
				AccountManager.club.authority = cluberList[i]["authority"].AsInt;
		}
		// Deactivates the slots past the received list so members of a previously shown club don't
		// remain. For example, with 12 users and a pool of 30, slots 12 through 29 are
		// deactivated.
		for (int i = cluberList.Count; i < StaticData.club_max_count && i < m_CluberList.Count; ++i)
		{
			m_CluberList[i].isActive = false;
		}

		// Sorting must come before OpenScroll because the scroll reads slots by index.
		SortCluberList();
		

		//스크롤 초기화
		m_Scroll.OpenScroll(0, StaticData.club_max_count);

	}

	/// <summary>
	/// A second tap while the popup is open only closes it. Profile is always offered; the
	/// management buttons are considered only when the target is in the viewer's club and is not
	/// the viewer.
	/// </summary>
	public void ShowPopupBtn(CluberItem cluberItem)
	{
		if (m_PopupBtn.gameObject.activeInHierarchy)
		{
			m_PopupBtn.SetActive(false);
			return;
		}
		m_PopupBtn.SetShowButton((int)BtnType.Profile, true);
		if (AccountManager.club.idx == cluberItem.m_Club_idx && AccountManager.user_idx != cluberItem.m_User_idx)
		{
			// 본인은 누르지 못한다.
			if (AccountManager.club.authority == (int)ClubGrade.Groupleader)
			{
				// 내가 그룹장이라면 이거 눌러야고~
				if (cluberItem.m_Authority == (int)ClubGrade.Group1)
				{
					// 클럽원으로 하게해야고~
					m_PopupBtn.SetShowButton((int)BtnType.delegation, true);
				}
				// The three leader checks are independent. A Group1 target gets delegation and
				// Cluber, and a Cluber target gets Group1.
				if (cluberItem.m_Authority != (int)ClubGrade.Group1)
				{
					// 그룹장을 클럽원에서 자기로 변경이 가능해야하고~
					m_PopupBtn.SetShowButton((int)BtnType.Group1, true);
				}
				if (cluberItem.m_Authority != (int)ClubGrade.Cluber)
				{
					// 그룹1도 클럽원으로 할 수 있어야한다~
					m_PopupBtn.SetShowButton((int)BtnType.Cluber, true);
				}
			}
			// Compares grades as integers, so it depends on ClubGrade ordering by rank. A viewer
			// at Group1 or above may kick any target below Group1.
			if (AccountManager.club.authority >= (int)ClubGrade.Group1 && cluberItem.m_Authority < (int)ClubGrade.Group1)
			{
				// 그룹1보다 권한이 큰넘들이 그룹1 이하의 애들을 추방할 수 있다.
				m_PopupBtn.SetShowButton((int)BtnType.Kick, true);
			}
			// A match request is offered only while the target is online.
			m_PopupBtn.SetShowButton((int)BtnType.Match, cluberItem.IsOnline());
		}

		// Stored so that the popup handlers know which member to act on.
		m_SelectUser = cluberItem;
		m_PopupBtn.Open(cluberItem.gameObject);

	}


	/// <summary>
	/// Only the Group1 label is localized here, by inserting 1 into the "set_group" text; the other
	/// entries are passed as keys unchanged.
	/// </summary>
	void SetPopupBtnLanguage()
	{
		m_PopupBtn.SetButtonText((int)BtnType.Profile, "profile");
		m_PopupBtn.SetButtonText((int)BtnType.delegation, "delegation");
		m_PopupBtn.SetButtonText((int)BtnType.Group1, string.Format(Singleton<DataManager>.Instance.GetLanguage("set_group"), 1));
		m_PopupBtn.SetButtonText((int)BtnType.Cluber, "club_step");
		m_PopupBtn.SetButtonText((int)BtnType.Kick, "kick");
		m_PopupBtn.SetButtonText((int)BtnType.Match, "reqeust_game");
	}
	/// <summary>
	/// Applies a server authority change, matched by user_idx. A null node or an unknown user is
	/// ignored. The scroll is updated in place instead of being reopened at the top.
	/// </summary>
	public void ChangeCluberAuthority(JSONNode node)
	{
		if (node == null)
			return;

		CluberInfo find = null;
		find_idx = node["user_idx"].Asulong;
		find = m_CluberList.Find(SearchIdx);

		if (find == null)
			return;

		// 해당사람 찾아서 바꿨다.
		find.authority = node["authority"].AsInt;

		SortCluberList();

		//스크롤 갱신
		m_Scroll.UpdateCurScrollView(m_CluberList.Count, false);

	}

	/// <summary>
	/// Active slots come first; among them the order is point descending, then level descending,
	/// then supply descending, then name ascending. For example, if A and B both have 50 points and
	/// A is level 3 while B is level 5, B comes first. SetNumber then assigns ranks.
	/// </summary>
	void SortCluberList()
	{

		m_CluberList.Sort(delegate(CluberInfo a, CluberInfo b)
		{
			if (!a.isActive)
				return b.isActive ? 1 : 0;
			else if (!b.isActive)
				return -1;

			int order = 0;
			order = a.point.CompareTo(b.point) * -1;
			if (order == 0)
			{
				order = a.level.CompareTo(b.level) * -1;
				if (order == 0)
				{
					order = a.supply.CompareTo(b.supply) * -1;
					if (order == 0)
						order = a.name.CompareTo(b.name);
				}
			}
			return order;

		});

		SetNumber();
	}



	/// <summary>
	/// Numbers the active slots 1, 2, 3 and so on in sorted order. Since active slots come first,
	/// each rank equals the slot's position plus one.
	/// </summary>
	void SetNumber()
	{
		int number = 1;
		for (int i = 0; i < StaticData.club_max_count; ++i)
		{
			if (m_CluberList[i].isActive)
				m_CluberList[i].number = number++;
		}
	}

	/// <summary>
	/// Matches the slot whose idx equals find_idx, whether or not that slot is active.
	/// </summary>
	bool SearchIdx(CluberInfo a)
	{
		if (find_idx.CompareTo(a.idx) == 0)
			return true;		// 찾았음

		else
			return false;
	}

	/// <summary>
	/// BtnTime is updated before the level check, so a press rejected for low level still starts
	/// the 2.5 second wait. Below the join level, a notice shows the required level and no request
	/// is sent.
	/// </summary>
	void PressJoinClub(GameObject go)
	{
		if (Time.time - BtnTime < 2.5f)
			return;

		BtnTime = Time.time;

		if (AccountManager.level < StaticData.club_join_level)
		{
			string message = Singleton<DataManager>.Instance.GetLanguage("join_level_requirement");
			SingletonObject<UIManager>.Instance.OpenNoticePopupPanel(string.Format(message, StaticData.club_join_level));
			return;
		}

		// 클럽 가입 요청
        Singleton<NetworkManager>.Instance.joinClub(m_Club_idx);
	}
	/// <summary>
	/// Shares the same 2.5 second debounce as the join button.
	/// </summary>
	void PressLeaveClub(GameObject go)
	{
		if (Time.time - BtnTime < 2.5f)
			return;

		BtnTime = Time.time;
		//클럽 탈퇴
		Singleton<NetworkManager>.Instance.leaveClub(m_Club_idx);
	}

	/// <summary>
	/// Returns to the club panel when the user belongs to a club, and otherwise to the club list.
	/// </summary>
	void PressBackBtn(GameObject go)
	{
		if (AccountManager.club.ExistClub() == true)
			SocialPanel.ClubPanelSuccessCommand();
		else
		{
			SocialPanel.GetClubListSuccessCommand();
		}
	}

	// 팝업버튼 닫기
	void PressGameObject(GameObject go, bool flag)
	{
		// Closes the popup on release (flag false) of a press on the panel or its info background,
		// not on press-down.
		if (!flag)
			m_PopupBtn.SetActive(false);
	}
	/// <summary>
	/// The popup closes even when no member is selected.
	/// </summary>
	void PressProfile(GameObject go)
	{
		if (m_SelectUser)
			Singleton<NetworkManager>.Instance.getProfileInfo(m_SelectUser.m_User_idx);
		m_PopupBtn.SetActive(false);
	}
	void PressDelegation(GameObject go)
	{
		if (m_SelectUser)
		{
			// The request is sent only after confirmation. The callback reads m_SelectUser at that
			// moment, so it uses whichever member is selected when the user confirms.
			SingletonObject<UIManager>.Instance.OpenNoticeYesNoPopupPanel("delegation_warning", delegate ()
			{
				Singleton<NetworkManager>.Instance.SetDelegationClubOwner(m_SelectUser.m_Club_idx, m_SelectUser.m_User_idx, m_SelectUser.m_Name, m_SelectUser.m_Shard_id);
			});
		}
		m_PopupBtn.SetActive(false);
	}
	/// <summary>
	/// Requests that the selected member become Group1; the roster changes only when the server
	/// result arrives.
	/// </summary>
	void PressSetAuthorityGroup1(GameObject go)
	{
		if (m_SelectUser)
		{
			// 두 종류의 권한이 필요한 패킷
			Singleton<NetworkManager>.Instance.setClubAuthority(m_SelectUser.m_User_idx, m_SelectUser.m_Name, m_SelectUser.m_Shard_id, ClubGrade.Group1);
		}
		m_PopupBtn.SetActive(false);
	}
	/// <summary>
	/// Requests that the selected member become a regular club member (Cluber).
	/// </summary>
	void PressSetAuthorityCluber(GameObject go)
	{
		if (m_SelectUser)
		{
			// 두 종류의 권한이 필요한 패킷
			Singleton<NetworkManager>.Instance.setClubAuthority(m_SelectUser.m_User_idx, m_SelectUser.m_Name, m_SelectUser.m_Shard_id, ClubGrade.Cluber);
		}
		m_PopupBtn.SetActive(false);
	}
	void PressKickCluber(GameObject go)
	{
		if (m_SelectUser)
		{
			// Uses this panel's club idx, not the item's. The roster changes only when KickClub
			// receives the server result.
			Singleton<NetworkManager>.Instance.kickClub(m_Club_idx, m_SelectUser.m_User_idx, m_SelectUser.m_Shard_id);
		}
	}

	/// <summary>
	/// Without a world connection, the user is only prompted to reconnect. Otherwise the request is
	/// made only when the social panel exists and its match state is 0: the target is recorded on
	/// that panel, and the local user's own profile data is sent with the request.
	/// </summary>
	void PressRequestMatchCluber(GameObject go)
	{
		if (m_SelectUser == null)
			return;

		SocialPanel panel = SingletonObject<UIManager>.Instance.GetPanel<SocialPanel>(UIKey.SocialPanel);

        if (!Singleton<ClientMGR>.Instance.IsWorldConnected)
        {
            Singleton<ClientMGR>.Instance.PopupNoticeNewWorldSocket();
        }
        else if (panel != null && panel.GetMatchState() == 0)
		{
			panel.SetRequestMatching(m_SelectUser.m_User_idx, 0, m_SelectUser.m_Name, m_ClubName, m_ClubMark, m_SelectUser.m_Profile_id.ToString(), m_SelectUser.m_SeasonMedal);
			Singleton<ClientMGR>.Instance.RequestFriendMatch(m_SelectUser.m_User_idx, 0, AccountManager.club.mark, AccountManager.cookie_id.ToString(), AccountManager.nick_name, AccountManager.club.name, AccountManager.season_medal);
		}
		m_PopupBtn.SetActive(false);
	}

	/// <summary>
	/// In the viewer's own club, the leader sees neither button and other members see Leave; in any
	/// other club, only Join is shown. The social panel is notified afterward.
	/// </summary>
	void ChangeJoinOrLeave()
	{
		
		if (AccountManager.club.idx == m_Club_idx)
		{
			
			if (AccountManager.club.authority == (int)ClubGrade.Groupleader)
			{
				m_JoinBtn[(int)State.Join].SetActive(false);
				m_JoinBtn[(int)State.Leave].SetActive(false);
			}
			else
			{
				m_JoinBtn[(int)State.Join].SetActive(false);
				m_JoinBtn[(int)State.Leave].SetActive(true);
			}
		}
		else
		{
			m_JoinBtn[(int)State.Join].SetActive(true);
			m_JoinBtn[(int)State.Leave].SetActive(false);
		}

        SocialPanel.ClubChangeAuthorityCommand();

	}

	/// <summary>
	/// Matches an active slot by nickname. Unlike ChangeCluberAuthority, it does not re-sort; it
	/// refreshes the join/leave buttons and updates the scroll in place.
	/// </summary>
	public void ChangeAuthority(string nickName, int authority)
	{
		if (m_CluberList == null)
			return;

		var temp = m_CluberList.Find(delegate(CluberInfo a)
		{
			return a.isActive && a.name.CompareTo(nickName) == 0;
		});

		if (temp == null)
			return;

		temp.authority = authority;

		ChangeJoinOrLeave();

		//스크롤 갱신
		m_Scroll.UpdateCurScrollView(m_CluberList.Count, false);
	}

	// 클럽 가입 성공
	public void JoinClub()
	{
		// Only the count label changes here. The slots are then re-sorted and the scroll is
		// reopened at the top.
		m_CluberCountLabel.text = string.Format("{0}/{1}", ++m_ClubCount, StaticData.club_max_count);
		SortCluberList();
		m_Scroll.OpenScroll(0, StaticData.club_max_count);
		m_PopupBtn.SetActive(false);
	}
	public void LeaveClub()
	{ 
		// 클럽 탈퇴 성공
		var temp = m_CluberList.Find(delegate(CluberInfo a)
		{
			if(a.isActive)
			  return a.name.CompareTo(AccountManager.nick_name) == 0;

			  return false;
		});

		// The local user's slot is found by nickname among the active slots; if none matches, the
		// buttons and count are still updated.
		if (temp != null)
			temp.isActive = false;

		ChangeJoinOrLeave();
		m_CluberCountLabel.text = string.Format("{0}/{1}", --m_ClubCount, StaticData.club_max_count);

		SortCluberList();
		m_Scroll.OpenScroll(0, StaticData.club_max_count);
		m_PopupBtn.SetActive(false);
	}
	/// <summary>
	/// The kicked member is matched by the node's "nickName". An unknown name is logged and leaves
	/// the count unchanged.
	/// </summary>
	public void KickClub(JSONNode node)
	{
		var temp = m_CluberList.Find(delegate(CluberInfo a)
		{
			if (a.isActive)
				return a.name.CompareTo(node["nickName"].Value) == 0;

			return false;
		});

		if (temp == null)
		{
			Debug.Log("클럽원이 존재하지 않습니다.");
			return;
		}

		temp.isActive = false;
		m_CluberCountLabel.text = string.Format("{0}/{1}", --m_ClubCount, StaticData.club_max_count);

		SortCluberList();
		m_Scroll.OpenScroll(0, StaticData.club_max_count);
		m_PopupBtn.SetActive(false);
	}
}
