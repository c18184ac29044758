// Server, club and shop values. Numbers the client compares or stores are shown; the others are
// in declaration order and only have to match the server.

/// <summary>
/// Cost and reward kinds (cost_type, reward_type, shop_item_type). The daily reward gives 1 gold,
/// 2 jewel, 7 oven (NetworkModules.cs), and ShopEvent reads reward_type as CostType.
/// </summary>
public enum CostType {
	GOLD = 1,
	JEWEL = 2,
	CASH = 3,
	L_POINT = 4,
	EXP = 5,
	COOKIE = 6,
	OVEN = 7,
	FORMATION = 8,
	ADS = 9,
}

/// <summary>
/// Daily reward_type, same numbers as CostType.
/// </summary>
public enum RewardType {
	GOLD = 1,
	JEWEL = 2,
	OVEN = 7,
}

/// <summary>
/// Saved as int; a missing saved value (0) is visitor. ToString is sent to the server.
/// </summary>
public enum LoginType {
	visitor = 0,
	facebook = 1,
	wechat = 2,
	qq = 3,
}

/// <summary>
/// club_status; the numbering is a guess.
/// </summary>
public enum ClubState {
	None = 0,
	Normal = 1,
	JoinWaiting = 2,
	LeaveWaiting = 3,
	Kick = 4,
	Breakup = 5,
}

/// <summary>
/// Club authority: 0 member, 1 officer (group 2), 2 manager (group 1), 3 owner; a delegated owner
/// becomes 3 and the old one 2 (SetDelegationOwnerModule).
/// </summary>
public enum ClubGrade {
	Cluber = 0,
	Group1 = 2,
	Groupleader = 3,
}

public enum CLUB_AUTHORITY {
	OFFICER = 1,
	MANAGER = 2,
	MASTER = 3,
}

public enum Authority {
	MASTER = 3,
}

/// <summary>
/// Oven slot_state; indexes LeagueOvenInfo.m_SlotBtn. PopupGiftbox compares 1 (blocked),
/// 2 (startable), 3 (opening) and 4 (ready) directly.
/// </summary>
public enum InventoryState {
	Empty = 0,
	ImposibleOpen = 1,
	StartOpen = 2,
	Open = 3,
	Opening = 3,
	PosibleOpen = 4,
	Lock = 5,
}

/// <summary>
/// shop_group_type; ShopPanel walks Oven, Jewel, Gold with ++.
/// </summary>
public enum ShopGroup {
	Cookie = 1,
	Oven = 2,
	Jewel = 3,
	Gold = 4,
}

/// <summary>
/// Gift box badge index (new-count row 0): 0 holds the oven inventory count, 1 the mail count.
/// </summary>
public enum GiftBoxSpot {
	mailbox = 0,
	MailBox = 0,
	inventory = 1,
}

/// <summary>
/// Stadium badge index (new-count row 3): 0 is the post count (FingerGuide), 1 event items.
/// </summary>
public enum SocialNew {
	mail = 0,
	event_present = 1,
	mission = 2,
}

public enum ClubErrorType {
	CLUB_ERROR_SUPPORT = 1,
	history_index_error = 2,
}

/// <summary>
/// The item types ClubHistoryView pools; ClubPanel.OnCreateitem builds them by ClubChat type, so
/// each is one of those.
/// </summary>
public enum HISTORY_TYPE {
	TABLE_STATUS_CHANGE = (int)ClubChat.sign,
	TABLE_INFO_UPDATE = (int)ClubChat.leave,
	BLINDSTIMER_UPDATE = (int)ClubChat.kick,
	TABLE_PAYAD_REQUEST = (int)ClubChat.request,
	REMAININGTIME_UPDATE = (int)ClubChat.my_request,
	ENDTIME_RESERVATION = (int)ClubChat.chat,
	REMAININGTIME_RESERVATION = (int)ClubChat.my_chat,
}

/// <summary>
/// Rank arrow index, as RankItem.getUpdown: 0 up, 1 down, 2 no change, 3 up by 10+, 4 down by 10+.
/// </summary>
public enum RankUID {
	UP = 0,
	DOWN = 1,
	NONE = 2,
	HIGH_UP = 3,
	HIGH_DOWN = 4,
}

public enum RefreshType {
	clubInvite = 0,
}

public enum ServerRespons {
	RECV_SUCCESS = 1,
	TORENAMENT_NOT_OPEN = 2,
}

public enum FriendDeleteType {
	RECEIVE = 1,
	REQUEST = 2,
}

/// <summary>
/// Event tab m_EventType: 0 and 1 daily, 2 connect (SystemManager), 3 and 4 completed by the
/// server list; match win is taken as 3 (a guess).
/// </summary>
public enum EventType {
	CONDITION_MATCH_WIN = 3,
}

/// <summary>
/// Event item state: 0 doing, 1 complete, 2 claimed.
/// </summary>
public enum QuestState {
	DOING = 0,
}

public enum ADType {
	Shops = 12,
}

/// <summary>
/// Saved as int; SystemManager loads 2 when nothing is saved, which asks again.
/// </summary>
public enum ReviewState {
	Accept = 0,
	Decline = 1,
	Remainder = 2,
}

public enum AlvaraLogType {
	ALVARA_INIT,
	ALVARA_LOGIN,
	ALVARA_JOIN,
	ALVARA_LINK,
	ALVARA_LEVELUP,
	ALVARA_LOGOUT,
}

public enum eSHUTDOWN_TYPE {
	NONE = 0,
	NORMAL,
	ABNORMAL,
	QUIT,
}

public enum eMSG_TYPE {
}

public static class GOODS {
	/// <summary>
	/// The stadium point of a match result is shown as the trophy reward (CostType.L_POINT).
	/// </summary>
	public enum NTYPES {
		STADIUM_POINT = (int)CostType.L_POINT,
	}
}
