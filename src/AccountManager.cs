/*
 * Keeps the signed-in player's account state in static fields and properties, filled from
 * SimpleJSON nodes that the server sends. SetUserInfo is the login entry point. It loads
 * currencies, stats, decks, the support cookie, formations and ovens, then club data, and from the
 * club data it loads the club history files kept under persistent storage. Later calls update
 * single parts after shop actions, rewards and battles. The club region needs SetUserInfo to have
 * run first, because that method sets the history path and creates the club collections. The
 * formation list and the oven dictionary are also created only by that load path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

/// <summary>
/// Holds one shared account state for the whole process, so every caller reads and writes the same
/// values.
/// </summary>
public static class AccountManager
{
	#region 수정 할당
	//여기에 변수 할당
	public static uint season_medal;
	#endregion

	public static bool m_IsFirstLogin = true;
	/// <summary>
	/// Profile object behind the read-only properties below; nick name, grade, level and cookies
	/// are stored there rather than in this class.
	/// </summary>
	public static GameUserInfo m_UserInfo = new GameUserInfo();
	#region property
	//나의 user_index get
	
	public static ulong user_idx { get { return m_UserInfo.user_idx; } }
	//나의 별명 get
	public static string nick_name { get { return m_UserInfo.nick_name; } }
	//나의 등급 get
	public static byte grade { get { return m_UserInfo.grade; } }
	//나의 level is get
	public static int level { get { return m_UserInfo.level; } }
	//나의 대표 쿠키 위치 인덱스 get, set
	public static ushort cookie_id { 
		get {return m_UserInfo.cookie_id;}
		set {m_UserInfo.cookie_id = value;}
	}
	//나의 클럽 이름 get
	public static string club_name { get { return m_UserInfo.club_name; } }
	//나의 맞 Code get
	public static string identify_code { get { return m_UserInfo.identify_code; } }
	//나의 쿠키 정보
	public static UserCookie GetUserCookieInfo(ushort id)
	{
		return m_UserInfo.GetUserCookieInfo(id);
	}
	//나의 별명 set
	public static void SetNickName(string nick_name)
	{
		m_UserInfo.nick_name = nick_name;
	}
	
	/// <summary>
	/// Returns the dictionary held by m_UserInfo, so changes to its entries reach the profile.
	/// </summary>
	public static Dictionary<ushort, UserCookie> CookieDictionary { get { return m_UserInfo.CookieDictionary; } }

	//현재 레벨 set, get
	public static int	cur_level		{ set; get; }
	//경험치 set, get
	public static int	exp				{ set; get; }
	//백분율 경험치 set, get
	public static float	cur_exp			{ set; get; }
	//보유중인 금액 set, get
	public static int	gold			{ set; get; }
	//게임으로 얻은 금액 set, get
	public static int	reward_gold		{ set; get; }
	//보유중인 쥬얼 set, get
	public static int	jewel			{ set; get; }
	//게임으로 획득한 쥬얼 set, get
	public static int	reward_jewel	{ set; get; }
	//클럽리그 포인트
	public static int			point	{ set; get; }
	//베스트 리그 포인트
	public static int		bestPoint	{ set; get; }
	//현재 선택된 덱 idx
	public static int	current_deck	{ set; get; }
	//승리 횟수 set, get
	public static int	win_count		{ set; get; }
	//패배 횟수 set, get
	public static int	lose_count		{ set; get; }
	//게임 횟수 set, get
	public static int	total_count		{ set; get; }
	//골히트 횟수 set, el
	public static int	total_goal_count	{ set; get; }
	//상대 골대 파괴 횟수 set, get
	public static int	destruction_count	{ set; get; }
	//back compatiblity 호환성을위해 불필요하지만 함수는 놔둠
	public static string facebook_id {	set; get; }
	
	public static string prev_last_login_date { set; get; }
	
	/// <summary>
	/// Points still to be taken from point; UpdatePausePoint subtracts them and sets this back to
	/// zero.
	/// </summary>
	public static int losePoint { set; get; }

	//임시방편
	public static int winPoint { set; get; }

	//쿠기덱 빈 슬롯 갯수
	public static int emptySlotCount {	set; get; }
	
	//보유중인 daily gold set, get
	public static int	daily_gold		{ set; get; }
	//날짜 set, get
	public static DateTime	daily_gold_date	{ set; get; }
	
	public static bool isGetReward { set; get; }
	public static int getRewardType { set; get; }

	public static bool isTutorial {	set; get; }

	public static bool isConnectClubServer { set; get; }

	public static  List<int> unlockformations { 
		set;
		get;
	}
	/// <summary>
	/// 덱 리스트 정보
	/// </summary>
	static List<UserDeck> m_DeckList;
	static public List<UserDeck> DeckList { get { return m_DeckList; } }
	//지원 쿠키
	public static SupportCookieInfo m_SupportCookie;
	private static Dictionary<int, UserOven> m_OvenDictionary;
	public static Dictionary<int, UserOven> OvenDictionary { get { return m_OvenDictionary; } }

	/// <summary>
	/// Filled by SetFreeAndLeagueOven, which sets these to null before each scan, so a type with no
	/// matching oven stays null.
	/// </summary>
	public static int? m_LeagueOvenCount;
	public static bool m_IsLeagueOvenCounting;
	public static UserOven m_FreeOven;
	public static UserOven m_LeagueOven;
	public static oveninfo m_LeagueOvenInfo;
	/// <summary>
	/// 출석 정보
	/// </summary>
	public static byte m_AttendType;
	public static int m_AttendCount;
	public static DateTime m_AttendRecvDate;
	/// <summary>
	/// 연속 접속 이벤트 : 연속 출석 중
	/// </summary>
	public static bool m_ExistConnectEvent;
	public static int m_ConnectEvenIdx;
	public static int m_ConnectEventRemainTime;

	//특별쿠기리스트 갱신버튼 광고횟수
	public static byte	refresh_ads_count			{			set;		get;}
	//특별쿠기리스트 갱신버튼 쥬얼횟수
	public static byte	refresh_jewel_count		{		set;		get;	}
	//특별쿠기리스트 갱신횟수
	public static float	cookie_refresh_time		{			set;		get;	}

	
	public static ShopEventInfo m_ShopEvent;
	
	//연승 보너스를 주기위한 bool
	public static bool m_isPressGiftBoxBtn;

	public static bool m_isNotifyMedal;
	public static int m_prevRank;
	public static uint m_prevMedal;

	public static long? m_OpeningOvenTime;
	public static int m_OpeningOvenIndex;
	public static bool m_IsWarningInventory;

	//루비, 황금 잠금 리스트
	static public List<UserCookieShop> shop_cookie_list;
	
	/// <summary>
	/// Filled by SetShopAdsTime from the shop node.
	/// </summary>
	public static int		jewel_ads_time				{	set;		get;	}
	public static int		jewel_ads_count			{		set;		get;	}
	public static float		jewel_ads_multiple			{	set;		get;	}
	public static float		jewel_ads_next_multiple		{	set;		get;	}
	public static float		jewel_ads_pre_multiple		{	set;		get;	}
	
	public static int		gold_ads_time				{	set;		get;	}
	public static int		gold_ads_count				{	set;		get;	}
	public static float		gold_ads_multiple				{	set;		get;	}
	public static float		gold_ads_next_multiple		{	set;		get;	}
	public static float		gold_ads_pre_multiple		{	set;		get;	}
	
	/// <summary>
	/// Written both at login and by SetShopAdsTime, so it holds whichever server time arrived last.
	/// </summary>
	public static DateTime	server_time					{	set;		get;	}



	public static void SetUserInfo(SimpleJSON.JSONNode node)
	{
		// Set before the null check, so the club history path exists even when no user node
		// arrives.
		StaticData.club_history_path = string.Format("{0}/clubHistory", Application.persistentDataPath);
		if(node == null) return;

		m_isPressGiftBoxBtn = false;

		m_UserInfo.SetUserInfo(node);
		
		exp							=			node["exp"].AsInt;
		gold							=			node["gold_count"].AsInt;
		jewel						=			node["jewel_count"].AsInt;
		point						=			node["l_point"].AsInt;
		// The server numbers decks from 1 and GetDeck indexes from 0, so a "current_deck" of 1
		// selects m_DeckList[0].
		current_deck				=			node["current_deck"].AsInt - 1;
		// The medal flag and the previous rank and medal are recorded only when the lookup gives a
		// node; otherwise the flag is cleared.
		SimpleJSON.JSONNode chk_season_medal	= node["notify_season_medal"];
		if(chk_season_medal != null)
		{
			m_isNotifyMedal = true;
			m_prevRank = chk_season_medal["rank"].AsInt;
			m_prevMedal = chk_season_medal["medal_id"].Asuint;
		}
		else
		{
			m_isNotifyMedal = false;
		}

		win_count					=			node["win_count"].AsInt;
		lose_count					=			node["lose_count"].AsInt;
		total_count					=			node["total_count"].AsInt;
		total_goal_count				=			node["total_goal_count"].AsInt;
		destruction_count			=			node["destruction_count"].AsInt;
		// Only the value 1 turns the tutorial on; any other number leaves it off.
		isTutorial					=			node["isTutorial"].AsInt == 1;
		facebook_id					=			node["facebook_idx"].Value;
		season_medal				=			node["season_medal"].Asuint;
		server_time					=			node["server_time"].AsDateTime;
		#region 시즌 앨범 관련 임시방편 프로토콜
		string prev_login_date = node["prev_last_login_date"].Value;
		// The text "null" from the server becomes an empty string, so callers can test this value
		// with IsNullOrEmpty.
		prev_last_login_date			=			prev_login_date.CompareTo("null")==0? string.Empty : prev_login_date;
		#endregion

		bestPoint					=			node["max_l_point"].AsInt;
		
		daily_gold					=			node["daily_gold_count"].AsInt;
		daily_gold_date				=			node["update_gold_date"].AsDateTime;
		// Language and country are both saved through DataManager and copied to SystemManager.
		Singleton<DataManager>.Instance.Save(DataKey.LanguageCode, node["language_code"].Value);
		Singleton<DataManager>.Instance.Save(DataKey.CountryCode, node["country_code"].Value);
		SingletonObject<SystemManager>.Instance.LanguageCode = node["language_code"].Value;
		SingletonObject<SystemManager>.Instance.CountryCode = node["country_code"].Value;
		
		
		// Both attendance flags become true only when "is_attended" is 0.
		Singleton<DataManager>.Instance.m_IsGetAttendEvent = node["is_attended"].Asbyte == 0;
		Singleton<DataManager>.Instance.m_IsAttendEvent = node["is_attended"].Asbyte == 0;
		m_AttendType = node["attend_type"].Asbyte;
		m_AttendCount = node["attend_count"].AsInt;
		m_AttendRecvDate = node["attend_recv_date"].AsDateTime;

		SimpleJSON.JSONNode cookie_nodes = node["user_cookie"];
		// Each cookie element is passed to the profile one by one; this loop never clears the
		// dictionary.
		for(int i = 0 ; i < cookie_nodes.Count ; ++i)
		{
			m_UserInfo.SetUserCookieInfo(cookie_nodes[i]);
		}
		
		SetFullDeck(node["user_deck"]);
		SetSupportCookie(node["user_support_cookie"]);

		// A new list replaces the old one at each login. Elements here are objects with a
		// "formation_id" field, unlike the plain numbers that AppendFormation reads.
		unlockformations = new List<int>();
		SimpleJSON.JSONNode formation_node = node["user_formation"];

		for(int i = 0; i < formation_node.Count; i++)
		{
			unlockformations.Add(formation_node[i]["formation_id"].AsInt);
		}
		
		SetOvenInfo(node["user_oven"]);

		// These collections must exist before SetClubInfo runs. LoadLocalHistory adds to them, and
		// AddClubHistory returns without adding anything while dicHistory is null.
		club.dicHistory = new Dictionary<ulong, ClubHistoryInfo>();
		club.ListLocalHistoryFile = new List<int>();
		club.listNewLocalHistory = new List<SimpleJSON.JSONNode>();

		// When "club_status" is absent the status keeps its earlier value, and the switch below
		// acts on that value.
		if(node["club_status"] != null) club.status = (ClubState)node["club_status"].AsInt;

		// Only Normal and Kick read the club node; the waiting states and None leave the club
		// fields as they are.
		switch(club.status)
		{
		case ClubState.Normal:
		case ClubState.Kick:
			SetClubInfo(node["club"]);
			break;
		case ClubState.LeaveWaiting:
		case ClubState.JoinWaiting:
			break;
		case ClubState.None:
			break;
		}
	}
	#region facebook
	/// <summary>
	/// 로븨로 이동할 때 페이스북 아이디를 체크한다.
	/// </summary>
	public static bool CheckFacebookID(string id)
	{
		// Null or empty ids return false and leave the stored id unchanged.
		if(string.IsNullOrEmpty(id)) return false;

		// True when the new id differs from the stored one. The new id is then stored, so an
		// immediate second call with the same id returns false. The stored id must already be
		// non-null, as set by SetUserInfo.
		bool res = facebook_id.CompareTo(id) != 0;
		facebook_id = id;
		return res;
	}
	#endregion

	#region Deck
	static public void SetFullDeck(SimpleJSON.JSONNode deckNode)
	{
		if(deckNode == null) return;

		// Decks are added in server order, so the list index matches current_deck.
		Utility.NewList<UserDeck>(ref m_DeckList);
		for(int i = 0; i < deckNode.Count; i++)
		{
			m_DeckList.Add(new UserDeck(deckNode[i]));
		}
	}
	public static void SetDeck(int deck_idx)
	{
		// No range check is done here; GetDeck returns null for an index at or past the end of the
		// list.
		current_deck = deck_idx;
	}
	public static void SetDeck(int deck_idx, ushort cookie_idx)
	{
		// Changes a slot of the selected deck, and does nothing when no deck is selected.
		UserDeck deck_info = GetCurrentDeck;
		if(deck_info == null) return;
		deck_info.SetDeck(deck_idx, cookie_idx);
	}
	//현재 선택된 덱
	public static UserDeck GetCurrentDeck{ get { return GetDeck(current_deck); } }

	//해당 덱
	public static UserDeck GetDeck(int deck_num)
	{
		// Returns null when the list is missing or empty, or when the index is not below the
		// count.
		if(m_DeckList == null || m_DeckList.Count == 0 || deck_num >= m_DeckList.Count) return null;
		return m_DeckList[deck_num];
	}
	public static string GetCurrentDeckStr()
	{
		// Expects a selected deck with at least four entries in CookieIDList.
		UserDeck deck_info = GetCurrentDeck;
		return string.Format("formation : {0}, cookie id : {1}, {2}, {3}, {4}",
			 deck_info.formation_num, deck_info.CookieIDList[0], deck_info.CookieIDList[1],  deck_info.CookieIDList[2],  deck_info.CookieIDList[3]);
	}
	#endregion
	
	#region OvenManager
	public static UserOven GetUserOvenInfo(int id)
	{
		UserOven temp = null;
		// TryGetValue leaves temp null for an unknown id. m_OvenDictionary must already have been
		// created by SetOvenInfo.
		m_OvenDictionary.TryGetValue(id, out temp);
		return temp;
	}
	#endregion
	#endregion

	#region SetUserInfo
	public static void SetUserLevel(SimpleJSON.JSONNode node)
	{
		m_UserInfo.level = node["user_level"].AsInt;
		exp = node["user_exp"].AsInt;
	}

	public static void SetShopEvent(SimpleJSON.JSONNode node)
	{
		// Builds a new event object on each call from the "event" and "remain_time" fields.
		m_ShopEvent = new ShopEventInfo(node["event"], node["remain_time"]);
	}

	public static void SetGoods(SimpleJSON.JSONNode node)
	{
		// Both values are absolute totals from the server, not amounts to add.
		gold = node["remain_gold"].AsInt;
		jewel = node["remain_jewel"].AsInt;
	}

	public static void SetJewel(int _jewel)
	{
		jewel = _jewel;
	}

	public static void SetLeaguePoint(int lp)
	{
		point = lp;
	}

	//등급 set
	public static void SetGrade(byte _grade)
	{
		m_UserInfo.grade = _grade;
	}

	public static void SetandAnimationJewel(int _jewel, Vector3? pos = null, bool isMove = true)
	{
		// The old amount is kept because the refresh test below runs after SetJewel has already
		// replaced it.
		int prev_jewel = jewel;
		// The fly-in animation plays only on a gain. It passes 0 gold and the new jewel total, and
		// uses (20, -0.8, 0) when no position is given.
		if(jewel < _jewel)
		{
			if(pos == null)
			{
				SingletonObject<UIManager>.Instance.MoveGoodsAnimation(0, _jewel, new Vector3(20.0f, -0.8f, 0.0f), isMove);
			}else
			{
				SingletonObject<UIManager>.Instance.MoveGoodsAnimation(0, _jewel, pos.Value, isMove);
			}
		}
		SetJewel(_jewel);
		// Only a drop refreshes the lobby directly. For example, 100 to 150 animates, 100 to 80
		// refreshes, and an equal value does neither.
		if(prev_jewel > _jewel)
		{
			LobbyPanel.UpdateJewelsCommand();
		}
	}

	//보유중인 금액 set
	public static void SetGold(int _gold)
	{
		gold = _gold;
	}
	/// <summary>
	/// Mirrors SetandAnimationJewel, except that the new gold total goes in the animation's first
	/// argument.
	/// </summary>
	public static void SetandAnimationGold(int _gold, Vector3? pos = null, bool isMove = true)
	{
		int prev_gold = gold;
		if(gold < _gold)
		{
			if(pos == null)
			{
				SingletonObject<UIManager>.Instance.MoveGoodsAnimation(_gold, 0, new Vector3(20.0f, -0.8f, 0.0f), isMove);
			}else
			{
				SingletonObject<UIManager>.Instance.MoveGoodsAnimation(_gold, 0, pos.Value, isMove);
			}
		}
		SetGold(_gold);
		if(prev_gold > _gold)
		{
			LobbyPanel.UpdateGoldsCommand();
		}
	}
	//경험치 set
	public static void SetExp(int _exp)
	{
		exp = _exp;
	}

	//일일 골드
	public static bool SetRewardGold(int _gold, int _add_gold)
	{
		bool isMax = false;
		// The two dates are compared as year, month and day strings in UTC, so any time on the
		// same day counts as a match.
		string date = string.Format("{0}{1}{2}", DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day);
		string goldDate = string.Format("{0}{1}{2}", daily_gold_date.Year, daily_gold_date.Month, daily_gold_date.Day);
		
		// On a new day the daily total starts again from this reward.
		if(date.CompareTo(goldDate) != 0)
		{
			daily_gold_date = DateTime.UtcNow;
			daily_gold = _add_gold;
			reward_gold = _add_gold;
		}
		else
		{
			// The cap is checked before adding, so the total can pass the limit once. With a limit
			// of 1000 and a total of 900, adding 200 gives 1100 and returns false, and the next
			// call returns true without adding.
			if(daily_gold < StaticData.daily_max_gold)
			{
				daily_gold += _add_gold;
				reward_gold = _add_gold;
			}else
			{
				isMax = true;
			}
		}
		return isMax;
	}
	/// <summary>
	/// 게임 결과 나오기전 갱신
	/// </summary>
	public static void SetRewardGoldForRemain(int _remain_gold)
	{
		// Must be called before gold is updated. With gold at 500 and 650 remaining, reward_gold
		// becomes 150; a smaller remaining amount gives a negative value.
		reward_gold = _remain_gold - gold;
	}
	public static void SetRewardJewelForRemain(int _remain_jewel)
	{
		reward_jewel = _remain_jewel - jewel;
	}

	/// <summary>
	/// 재화 체크
	/// </summary>
	/// <param name="cost_type">골드, 쥬얼</param>
	/// <param name="sell_price">가격</param>
	public static bool CheckGoods(CostType cost_type, int sell_price, Action end_action = null)
	{
		// Cost types other than gold and jewel always pass. A price equal to the balance is
		// enough.
		switch(cost_type)
		{
		case CostType.GOLD:
			if(gold < sell_price)
			{
				SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_GOLD_ERROR);
				return false;
			}
			break;
		case CostType.JEWEL:
			if(jewel < sell_price)
			{
				SingletonObject<SystemManager>.Instance.CallErrorMessage(ErrorType.STATUS_JEWEL_ERROR);
				return false;
			}
			break;
		}
		// The callback runs only when the player can pay, before true is returned.
		if(end_action != null) end_action();
		return true;
	}

	/// <summary>
	/// 쿠키 정보
	/// </summary>
	public static void SetCookieInfo(ushort id, SimpleJSON.JSONNode node)
	{
		UserCookie m_CookieInfo = null;
		// The id must already be in CookieDictionary, because an unknown id leaves m_CookieInfo
		// null.
		m_UserInfo.CookieDictionary.TryGetValue(id, out m_CookieInfo);
		m_CookieInfo.SetInfo(node["level"].AsInt, node["count"].AsInt);
	}
	public static void SetOvenInfo(SimpleJSON.JSONNode node)
	{
		// A null node keeps the current ovens. Otherwise the dictionary is created or cleared and
		// then filled again.
		if(node == null) return;
		if(m_OvenDictionary == null) m_OvenDictionary = new Dictionary<int, UserOven>(); else m_OvenDictionary.Clear();
		for(int i = 0 ; i < node.Count ; ++i)
		{
			UserOven temp = new UserOven(node[i]);
			// Dictionary.Add throws ArgumentException if two elements share an oven_id.
			m_OvenDictionary.Add(temp.oven_id, temp);
		}
	}

	public static void SetFreeAndLeagueOven()
	{
		m_FreeOven = null;
		m_LeagueOven = null;
		m_LeagueOvenInfo = null;
		// Every owned oven is scanned. When several ovens share a type, the last one enumerated is
		// kept.
		Dictionary<int, UserOven>.Enumerator li = m_OvenDictionary.GetEnumerator();
		while(li.MoveNext())
		{
			UserOven cur_oven = li.Current.Value;
			oveninfo oven_data = Singleton<DataManager>.Instance.GetOvenData(cur_oven.oven_id);
			// Ovens without static data are logged and skipped, so they are neither free nor
			// league.
			if(oven_data == null)
			{
				Debug.LogFormat("Datamanager에 오븐 id : {0}가 포함되어있지 않다.", cur_oven.oven_id);
				continue;
			}
			if(oven_data.type == OvenType.Free)
			{
				m_FreeOven = cur_oven;
			}else if(oven_data.type == OvenType.League)
			{
				m_LeagueOven = cur_oven;
				m_LeagueOvenInfo = oven_data;
			}
		}
	}
	public static void SetOvenInfoByID(SimpleJSON.JSONNode node)
	{
		int id = node["oven_id"].AsInt;
		UserOven cur_oven;
		// Only ovens already in the dictionary are updated; unknown ids are ignored.
		if(m_OvenDictionary.TryGetValue(id, out cur_oven))
		{
			cur_oven.SetInfo(node);
		}
	}

	//루비, 황금 잠금 리스트
	public static void SetShopInfo(SimpleJSON.JSONNode node)
	{
		Utility.NewList<UserCookieShop>(ref shop_cookie_list);
		DataManager dm = Singleton<DataManager>.Instance;
		
		// The two comma lists run in parallel: countList[i] is the buy count for cookieList[i], so
		// countList must be at least as long.
		List<int> cookieList = Utility.GetSplit<int>(node["cookie_list"].Value, ',');
		List<int> countList = Utility.GetSplit<int>(node["cookie_buy_count_list"].Value, ',');
		for(int i = 0 ; i < cookieList.Count ; ++i)
		{
			shop_cookie_list.Add(new UserCookieShop(dm.GetShopData(cookieList[i]), countList[i]));
		}
		
		shop_cookie_list.Sort((Comparison<UserCookieShop>)Utility.CompareShopOrder);
		
		refresh_ads_count			=			node["refresh_ads_count"].Asbyte;
		refresh_jewel_count			=			node["refresh_jewel_count"].Asbyte;
		// TimeEvent counts this down by Time.deltaTime.
		cookie_refresh_time			=			node["refresh_remind_time"].AsInt;
		// Ad timers and server time are read from the same shop node.
		SetShopAdsTime(node);
	}
	public static void SetShopAdsTime(SimpleJSON.JSONNode node)
	{
		jewel_ads_time				=			node["jewel_ads_time"].AsInt;
		jewel_ads_count				=			node["jewel_ads_count"].AsInt;
		jewel_ads_multiple				=			node["jewel_ads_multiple"].AsFloat;
		jewel_ads_next_multiple		=			node["next_jewel_ads_multiple"].AsFloat;
		
		gold_ads_time				=			node["gold_ads_time"].AsInt;
		gold_ads_count				=			node["gold_ads_count"].AsInt;
		gold_ads_multiple				=			node["gold_ads_multiple"].AsFloat;
		gold_ads_next_multiple		=			node["next_gold_ads_multiple"].AsFloat;
		server_time					=			node["server_time"].AsDateTime;
	}
	static public void SetSupportCookie(SimpleJSON.JSONNode node)
	{
		// A new object is created on each call and SetInfo gets the node as it is.
		m_SupportCookie = new SupportCookieInfo();
		m_SupportCookie.SetInfo(node);
	}
	#endregion
	
	#region ResetInfo

	public static void AddCostList(SimpleJSON.JSONNode goodsNode, bool isReadyGoods = false)
	{
		if(goodsNode == null) return;
		
		// Each element gives an id, an amount and a cost type. Null elements are skipped.
		for(int i = 0, cnt = goodsNode.Count ; i < cnt ; ++i)
		{
			SimpleJSON.JSONNode node = goodsNode[i];
			if(node == null) continue;
			ushort id = node["id"].Asushort;
			int amount = node["amount"].AsInt;
			CostType cost_type = (CostType)node["cost_type"].AsInt;
			AddCost(cost_type, id, amount, isReadyGoods);
		}
	}
	//획득한 보상 처리
	public static void AddCost(CostType _type, ushort id, int count, bool isReadyGoods = false)
	{
		switch(_type)
		{
		// With isReadyGoods, gold and jewel are not added; league points, cookies and formations
		// are always applied, and CASH is ignored.
		case CostType.GOLD:
			if(!isReadyGoods) gold += count;
			break;
		case CostType.JEWEL:
			if(!isReadyGoods) jewel += count;
			break;
		case CostType.CASH:
			break;
		case CostType.L_POINT:
			point += count;
			break;
		case CostType.EXP:
			// With isReadyGoods, experience goes to the lobby panel's calculation instead of exp,
			// and only when that panel exists.
			if(isReadyGoods)
			{
				LobbyPanel panel = SingletonObject<UIManager>.Instance.GetPanel<LobbyPanel>(UIKey.LobbyPanel);
				if(panel) panel.CalculateAddExp(count);
			}
			else exp += count;
			break;
		case CostType.COOKIE:
			m_UserInfo.AddCookieCount(id, count, true);
			
			CookiePanel.UpdateCookieInfoCommand();
			break;
		case CostType.FORMATION:
			// Needs unlockformations to have been created by SetUserInfo. Ids already in the list
			// are not added again.
			if(!unlockformations.Contains(id))
			{
				unlockformations.Add(id);
			}
			break;
		}
	}

	public static void AddOvenCount(int id, int count)
	{
		UserOven oven;
		// Unknown oven ids are ignored.
		if(m_OvenDictionary.TryGetValue(id, out oven))
		{
			oven.AddCount(count);
		}
	}

	//배틀 결과창전에 서버에서 쏴주는 정보갱신
	public static int SetGameEndInfo(int i_l_point, int i_exp, byte by_grade, byte user_level)
	{
		// Returns the change in league points: going from 1200 to 1150 returns -50. bestPoint is
		// raised before point is replaced.
		int change_point = i_l_point - point;
		if(bestPoint < i_l_point) bestPoint = i_l_point;
		point = i_l_point;
		exp = i_exp;
		m_UserInfo.grade = by_grade;
		m_UserInfo.level = user_level;
		return change_point;
	}

	
	/// <summary>
	/// 리그 오븐의 생성 갯수 배틀 끝난 후 갱신
	/// </summary>
	public static void AddLeagueOvenCount(int count)
	{

		// The league oven is looked up by the current grade. Nothing happens if there is no data
		// for that grade or if the player lacks that oven.
		oveninfo oven_data = Singleton<DataManager>.Instance.GetOvenData(OvenType.League, m_UserInfo.grade);
		if(oven_data == null)
		{
			return;
		}

		UserOven temp = GetUserOvenInfo(oven_data.id);
		if(temp != null) temp.AddCount(count);
	}

	public static void AppendFormation(SimpleJSON.JSONNode node)
	{
		if(node == null) return;
		
		for(int i = 0 ; i < node.Count ; ++i)
		{
			// Elements here are plain formation ids, and duplicates are skipped.
			if(!unlockformations.Contains(node[i].AsInt))
			{
				unlockformations.Add(node[i].AsInt);
			}
		}
	}
	#endregion

	#region TimeEvent
	public static void TimeEvent()
	{
		// Each call subtracts the last frame's duration. Nothing stops the value at zero, so it
		// can go negative.
		cookie_refresh_time -= Time.deltaTime;
	}
	#endregion

	#region Get
	public static bool IsBestGrade(int grade)
	{
		league_grade_info league_data = Singleton<DataManager>.Instance.GetLeagueInfo(grade);
		if(league_data == null){
			return false;
		}
		// The range includes the minimum but not the maximum. With a range of 1000 to 2000, a best
		// of 2000 returns false.
		return league_data.point_min <= bestPoint && bestPoint < league_data.point_max;
	}
	
	public static void UpdatePausePoint()
	{
		// Pending losses are taken off and the result is held at zero or above. losePoint is then
		// cleared so the same loss is not applied twice.
		point -= losePoint;
		if(point < 0) point = 0;
		losePoint = 0;
	}

	public static void ResetReward_gold()
	{
		reward_gold = 0;
	}

	public static void ResetReward_jewel()
	{
		reward_jewel = 0;
	}
	#endregion


	#region Club

	/// <summary>
	/// A struct held in a static field, so assignments through AccountManager.club change it in
	/// place, while a copy in a local would not. Its collections are reference types, and copies
	/// share them.
	/// </summary>
	public static AccountClubInfo club;

	public static string GetHistoryPath(DateTime time)
	{
		// ToShortDateString follows the current culture; any '/' becomes '_'.
		return time.ToShortDateString().Replace('/', '_');
	}

	public static void SetClubInfo(SimpleJSON.JSONNode node)
	{
		// A missing club node closes the club socket, clears the club fields and resets the saved
		// history markers.
		if(node == null)
		{
			ResetClubInfoAndCloseSocket();
			ResetLocalClubData();
			return;
		}

		// idx must be set before LoadLocalHistory, because AddClubHistory refuses entries while
		// club.idx is 0.
		club.idx			=	node["club_idx"].Asulong;
		club.name			=	node["club_name"].Value;
		club.mark			=	node["mark"].AsInt;
		club.authority		=	node["authority"].AsInt;
		club.status			=	(ClubState)node["status"].AsInt;
		club.shard_id		=	node["club_shard_id"].Asushort;
		club.ip				=	node["ip"].Value;
		club.port			=	node["port"].AsInt;
		Singleton<ClientMGR>.Instance.ClubMessage.Clear();
		LoadLocalHistory(node["club_idx"].Asulong);
	}

	static void LoadLocalHistory(ulong club_idx)
	{
		ulong saved_club_idx = 0;
		Singleton<DataManager>.Instance.Load(DataKey.Historyclub, out saved_club_idx, 0ul);
		DirectoryInfo dir = new DirectoryInfo(StaticData.club_history_path);
		if(!dir.Exists) dir.Create();

		// If there is no club, or the saved club differs, every history file is deleted and the
		// saved markers are reset, so history from another club never loads.
		if(club_idx == 0 || saved_club_idx != club_idx)
		{
			DeleteLocalHistory(StaticData.club_history_path);
			ResetLocalClubData();
			return;
		}

		FileInfo[] files = dir.GetFiles();
		for(int i = 0 ; i < files.Length ; ++i)
		{
			Debug.LogFormat("{0} 파일 로컬 히스토리 추가", files[i].Name);
			// Names that are not numbers after ".txt" is removed are skipped.
			string file_name = files[i].Name.Replace(".txt", " ").Trim();
			int file_num;
			if(int.TryParse(file_name, out file_num))
			{
				club.ListLocalHistoryFile.Add(file_num);
			}
		}
		//최신 파일이 앞에 오도록 내림차순 정렬
		club.ListLocalHistoryFile.Sort((a, b) => b.CompareTo(a));

		//보관할 최대 파일 수
		int max_file_count = 7;
		// Files from the eighth onward, which are the oldest, are deleted from disk and from the
		// list. With 10 files, the last three go.
		int remove_count = 0;
		for(int i = max_file_count ; i < club.ListLocalHistoryFile.Count ; ++i)
		{
			File.Delete(string.Format("{0}/{1}.txt", StaticData.club_history_path, club.ListLocalHistoryFile[i]));
			++remove_count;
		}
		if(remove_count != 0) club.ListLocalHistoryFile.RemoveRange(max_file_count, remove_count);

		//처음 로드할 최소 히스토리 수
		int min_history_count = 15;
		// Files are loaded newest first until one is missing or empty, or until more than 15
		// entries are held. For example, files of 10 entries each stop after the second file with
		// curLocalHistoryIndex at 1.
		for(int i = 0 ; i < club.ListLocalHistoryFile.Count ; ++i)
		{
			if(!LoadHistoryAndAddDicHistory(club.ListLocalHistoryFile[i])) break;
			club.curLocalHistoryIndex = i;
			if(min_history_count < club.dicHistory.Count) break;
			Debug.Log("히스토리 더 로드한다.");
		}
	}

	static bool LoadHistoryAndAddDicHistory(int fileName)
	{
		List<ClubHistoryInfo> historyList = LoadHistoryFile(fileName);
		// False for a missing file or a file with no usable lines, which stops the load loop in
		// LoadLocalHistory.
		if(historyList == null || historyList.Count == 0) return false;

		AddDicHistory(historyList);
		return true;
	}

	public static void AddDicHistory(List<ClubHistoryInfo> historyList)
	{
		if(historyList == null) return;

		for(int i = 0 ; i < historyList.Count ; ++i)
		{
			club.AddClubHistory(historyList[i].idx, historyList[i]);
		}
	}

	public static List<ClubHistoryInfo> LoadHistoryFile(int fileName)
	{
		string path = string.Format("{0}/{1}.txt", StaticData.club_history_path, fileName);
		if(!File.Exists(path)) return null;

		List<ClubHistoryInfo> historyList = new List<ClubHistoryInfo>();
		int line_num = 0;
		using(StreamReader reader = File.OpenText(path))
		{
			// Each line holds one JSON record. A line that fails to parse is logged with its
			// 1-based line number and skipped.
			while(!reader.EndOfStream)
			{
				++line_num;
				string line = reader.ReadLine();
				SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(line);
				if(node == null)
				{
					Debug.LogErrorFormat("{0}파일 {1}줄 히스토리 Node Parse 실패", fileName, line_num);
					continue;
				}
				ClubHistoryInfo history = new ClubHistoryInfo(node, false);
				// Each record goes through ClubPanel.TransformType before it is added to the list.
				ClubPanel.TransformType(history);
				historyList.Add(history);
			}
		}
		return historyList;
	}

	/// <summary>
	/// Later days give larger numbers, which the descending sort in LoadLocalHistory relies on.
	/// </summary>
	public static int GetHistoryFileName(DateTime serverTime)
	{
		string[] date = Utility.GetSplit(serverTime.ToString("M/d/yyyy", CultureInfo.InvariantCulture), '/');
		// The date is written as month/day/year in the invariant culture, split on '/' and rejoined
		// as year, month, day. Month and day are zero-padded to two digits.
		return int.Parse(string.Format("{0}{1}{2}", date[2], date[0].PadLeft(2, '0'), date[1].PadLeft(2, '0')));
	}

	public static bool FindHistoryFile(int fileName)
	{
		// Find returns 0 when nothing matches, so a name of 0 always reports false.
		int found = club.ListLocalHistoryFile.Find(name => name == fileName);
		return found != 0;
	}

	public static void AddNewHistoryFile(int fileName)
	{
		// Inserting at the front keeps the newest-first order, and every loaded file moves one
		// position back, so the index is raised to match.
		club.ListLocalHistoryFile.Insert(0, fileName);
		club.curLocalHistoryIndex++;
	}

	static void DeleteLocalHistory(string path)
	{
		// Uses the path in StaticData. Files are deleted one by one, subdirectories are left
		// alone, and a missing directory does nothing.
		DirectoryInfo dir = new DirectoryInfo(StaticData.club_history_path);
		if(!dir.Exists) return;

		FileInfo[] files = dir.GetFiles();
		for(int i = 0 ; i < files.Length ; ++i)
		{
			Debug.LogFormat("{0} 파일 삭제", files[i].Name);
			files[i].Delete();
		}
	}

	public static void KickClub()
	{
		// Unlike ResetClubInfo, this keeps the club fields and the history and only changes the
		// status, drops the socket and clears messages.
		club.status = ClubState.Kick;
		Singleton<ClientMGR>.Instance.DisConnectClubSocket(false);
		Singleton<ClientMGR>.Instance.ClubMessage.Clear();
	}

	public static void ResetClubInfoAndCloseSocket()
	{
		Singleton<ClientMGR>.Instance.DisConnectClubSocket(false);
		Singleton<ClientMGR>.Instance.ClubMessage.Clear();
		ResetClubInfo();
	}

	public static void ResetClubInfo()
	{
		// Clears the fields and the in-memory history, then resets the saved markers and deletes
		// the files. dicHistory and listNewLocalHistory must exist.
		club.idx		=	0;
		club.name		=	string.Empty;
		club.mark		=	0;
		club.authority	=	0;
		club.status		=	ClubState.None;
		club.shard_id	=	0;
		club.ip			=	string.Empty;
		club.port		=	0;
		club.dicHistory.Clear();
		club.listNewLocalHistory.Clear();
		ResetLocalClubData();
		DeleteLocalHistory(StaticData.club_history_path);
	}

	public static void ResetLocalClubData()
	{
		// DateTime.MinValue in text form follows the culture; " AM" is removed from it.
		string date = DateTime.MinValue.ToString().Replace(" AM", string.Empty);
		Singleton<DataManager>.Instance.Save(DataKey.LastHistoryDate, date);
		// Saving 0 here makes the next LoadLocalHistory see a mismatch and wipe the files.
		Singleton<DataManager>.Instance.Save(DataKey.Historyclub, 0);
	}

	public static int GetHistoryCount()
	{
		return club.dicHistory.Count;
	}

	public static Dictionary<ulong, ClubHistoryInfo> GetDicHistory()
	{
		// Returns the dictionary itself, so the caller's changes reach club.dicHistory.
		return club.dicHistory;
	}

	public static void RemoveDicHistory(ulong idx)
	{
		club.dicHistory.Remove(idx);
	}

	public static void ExcuteClubPacket(ClubHistoryInfo history)
	{
		// The content is split on commas. Type 9 kicks only when the first field equals this
		// player's nick name, type 3 always kicks, and other types are ignored.
		List<string> contents = Utility.GetSplit<string>(history.content, ',');
		switch(history.contentType)
		{
		case 9:
			if(contents[0].CompareTo(nick_name) == 0) KickClub();
			break;
		case 3:
			KickClub();
			break;
		}
	}

	public struct AccountClubInfo
	{
		public ulong idx;
		public string name;
		public int mark;
		public int authority;
		public ClubState status;
		public ushort shard_id;
		public string ip;
		public int port;

		public string chatString;
		public int curLocalHistoryIndex;

		public Dictionary<ulong, ClubHistoryInfo> dicHistory;
		public List<int> ListLocalHistoryFile;
		public List<SimpleJSON.JSONNode> listNewLocalHistory;
		public string club_history_path;

		public void UpdateClubPoint(int clubPoint, int goalPoint)
		{
		}

		public bool CheckHistory(ulong historyIdx)
		{
			return dicHistory.ContainsKey(historyIdx);
		}

		public bool TryGetValue(ulong historyIdx, out ClubHistoryInfo info)
		{
			dicHistory.TryGetValue(historyIdx, out info);
			// True only when a non-null entry is stored under the index.
			return info != null;
		}

		public void AddClubHistory(ulong historyIdx, ClubHistoryInfo history)
		{
			// Tests the static AccountManager.club.idx, not this copy's idx, so entries are
			// refused while the account has no club.
			if(dicHistory == null || AccountManager.club.idx == 0) return;

			// The first entry for an index is kept; later duplicates are logged and dropped.
			if(!dicHistory.ContainsKey(historyIdx))
			{
				dicHistory.Add(historyIdx, history);
			}else
			{
				Debug.LogErrorFormat("히스토리 {0}는 이미 들어있다."
				                     , historyIdx);
			}
		}
		/// <summary>
		/// 다른 유저에게 보이는 히스토리 초기화
		/// </summary>
		public void ClearHistory()
		{
			if(dicHistory != null) dicHistory.Clear();
		}
		/// <summary>
		/// 클럽있는지 체크.
		/// </summary>
		public bool ExistClub()
		{
			// Club index 0 means the player has no club.
			return idx != 0;
		}
	}
	#endregion
}
