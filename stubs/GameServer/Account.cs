// Stand-in for the game's web API: one player's in-memory account, shared with the world and club servers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class AccountCookie
	{
		public ushort id;
		public int level = 1;
		public int count = 1;
		public int use_count;
	}

	/// <summary>A cookie a club member sent for this account's request, shown once at the next start (user_support_cookie).</summary>
	public class SupportCookie
	{
		public ulong id, history_idx;
		public int cookie_id, count;
		public string sender_nick_name = "";
	}

	public class AccountDeck
	{
		public int deck_num;          // 1-based
		public int formation_num = 1;
		public List<ushort> c_ids = new List<ushort>();
		public string CIds { get { return string.Join(",", c_ids); } }
	}

	public class AccountOven
	{
		public int oven_id;
		public int open_count;
		/// <summary>UTC time the oven's timer ends; remain_time counts down to it in real time.</summary>
		public DateTime ready_at = DateTime.MinValue;
		public DateTime last_update_date = DateTime.UtcNow;
		public long RemainTime { get { return Math.Max(0, (long)Math.Ceiling((ready_at - DateTime.UtcNow).TotalSeconds)); } }
	}

	public class Goods
	{
		public int id, amount, cost_type;
		public Goods(int cost_type, int id, int amount) { this.cost_type = cost_type; this.id = id; this.amount = amount; }
	}

	public class Mail
	{
		public ulong mail_idx;
		/// <summary>0 = by oven type (event box), else by oven id.</summary>
		public int recv_type = 1;
		public int reward_oven_id;   // oven id (recv_type 1) or oven type (recv_type 0)
		public string title_key = "mail_gift";
		public int send_id = 1;
		public DateTime create_date = DateTime.UtcNow;
		/// <summary>Fixed goods (coupon, event reward); null = the oven's goods are rolled on opening.</summary>
		public List<Goods> goods;
		public bool is_new = true;
	}

	/// <summary>A league-oven inventory slot.</summary>
	public class InventorySlot
	{
		public int oven_id;                // 0 = empty
		public int oven_type = OvenKind.League;
		public int grade = 1;
		public int open_time = 3600;       // seconds the timer runs
		public DateTime? opening_until;    // set while the timer runs
		public bool Filled { get { return oven_id != 0; } }
	}

	public class AccountMission
	{
		public int mission_id, mission_result, status;   // status: 0 doing, 1 complete, 2 reward taken
	}

	public class AccountEventItem
	{
		public int event_idx, condition, status;   // status: 0 doing, 1 can receive, 2 received
	}

	public class Account
	{
		// identity
		public ulong user_idx;
		public string pub_id;
		public int login_type;
		public string access_token = "";
		public string security_key = "";
		public string nick_name = "";
		public string identify_code = "";
		public string language_code = "en";
		public string country_code = "US";
		public string facebook_idx = "";
		public bool online;               // set by the world server while the player is connected
		public string prev_room_id = "0"; // a room to rejoin at login ("0" = none), set by the world server

		// progress
		public int level = 1;
		public int exp;
		public int gold;
		public int jewel;
		public int l_point;
		public int max_l_point;
		public byte l_grade = 1;
		public ushort cookie_id = 1;      // profile cookie
		public uint season_medal;
		public int notify_rank;           // the last season's rank whose medal is told at the next login (0 = none)
		public int win_count, lose_count, total_count, total_goal_count, destruction_count;
		public bool tutorial_done;
		public int current_deck = 1;      // 1-based
		public int daily_gold_count;

		// dates
		public DateTime last_login = DateTime.UtcNow;
		public DateTime? prev_last_login;
		public int login_count;
		public DateTime? last_attend;
		public int attend_count;

		// things owned
		public Dictionary<ushort, AccountCookie> cookies = new Dictionary<ushort, AccountCookie>();
		public List<AccountDeck> decks = new List<AccountDeck>();
		public List<int> formations = new List<int>();
		public Dictionary<int, AccountOven> ovens = new Dictionary<int, AccountOven>();
		public List<Mail> mails = new List<Mail>();
		public List<InventorySlot> slots = new List<InventorySlot>();
		public int max_slot = 6;
		public Dictionary<int, AccountMission> missions = new Dictionary<int, AccountMission>();
		public Dictionary<int, AccountEventItem> events = new Dictionary<int, AccountEventItem>();
		public HashSet<string> used_coupons = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		// shop
		public List<int> shop_cookie_list = new List<int>();
		public List<int> shop_cookie_buy_count = new List<int>();
		public int refresh_ads_count, refresh_jewel_count;
		public DateTime shop_refresh_at = DateTime.UtcNow.AddHours(8);
		public int gold_ads_count, jewel_ads_count;
		public DateTime gold_ads_at = DateTime.MinValue, jewel_ads_at = DateTime.MinValue;

		// social
		public HashSet<ulong> friends = new HashSet<ulong>();
		public HashSet<ulong> friend_requests_sent = new HashSet<ulong>();
		public HashSet<ulong> friend_requests_received = new HashSet<ulong>();
		public ulong club_idx;            // 0 = none
		public int club_authority;        // 3 = master
		public int club_status;           // ClubState: 0 None, 1 Normal, 2 Kick
		public ulong club_invite_idx;     // pending invite
		public ulong club_inviter_idx;
		public int supply_count;
		public List<SupportCookie> support_cookies = new List<SupportCookie>();
		public ulong club_oven_club;       // the club whose oven stages this account has opened
		public int club_oven_stage;

		public AccountDeck CurrentDeck
		{
			get { return decks.FirstOrDefault(d => d.deck_num == current_deck) ?? decks.FirstOrDefault(); }
		}

		/// <summary>Cookie ids of the current deck (or of deck_num), in order.</summary>
		public List<ushort> DeckCookies(int deck_num = 0)
		{
			var deck = deck_num == 0 ? CurrentDeck : decks.FirstOrDefault(d => d.deck_num == deck_num);
			return deck == null ? new List<ushort>() : new List<ushort>(deck.c_ids);
		}

		public int CookieLevel(ushort id)
		{
			return cookies.TryGetValue(id, out var c) ? c.level : 1;
		}

		/// <summary>Adds cookies: count+1 (or amount) on an owned cookie, a new one at level 1 otherwise.</summary>
		public void AddCookie(ushort id, int amount)
		{
			if (cookies.TryGetValue(id, out var c)) c.count += amount;
			else cookies[id] = new AccountCookie { id = id, level = 1, count = amount };
		}

		/// <summary>Moves goods into the account (gold, jewels, exp, league points, cookies, formations).</summary>
		public void AddGoods(Goods g, StaticTables tables)
		{
			switch (g.cost_type)
			{
			case Cost.GOLD: gold += g.amount; break;
			case Cost.JEWEL: jewel += g.amount; break;
			case Cost.EXP: exp += g.amount; break;
			case Cost.L_POINT: AddLeaguePoint(g.amount, tables); break;
			case Cost.COOKIE: AddCookie((ushort)g.id, g.amount); break;
			case Cost.FORMATION: if (!formations.Contains(g.id)) formations.Add(g.id); break;
			}
		}

		public void AddLeaguePoint(int amount, StaticTables tables)
		{
			l_point = Math.Max(0, l_point + amount);
			if (l_point > max_l_point) max_l_point = l_point;
			l_grade = (byte)tables.GradeForPoint(l_point);
		}

		public AccountOven FreeOven(StaticTables t) { return OvenOfType(t, OvenKind.Free); }
		public AccountOven LeagueOven(StaticTables t) { return OvenOfType(t, OvenKind.League); }

		AccountOven OvenOfType(StaticTables t, int type)
		{
			return ovens.Values.FirstOrDefault(o => t.Ovens.TryGetValue(o.oven_id, out var row) && row.type == type);
		}

		/// <summary>Counts one more win/goal toward the league oven (called by the world server after a match).</summary>
		public void AddLeagueOvenCount(int count, StaticTables t)
		{
			var o = LeagueOven(t);
			if (o != null)
			{
				o.open_count += count;
				o.last_update_date = DateTime.UtcNow;
			}
		}

		/// <summary>Puts a league oven into the first empty inventory slot; false when full.</summary>
		public bool AddInventoryOven(int oven_id, int grade)
		{
			var slot = slots.FirstOrDefault(s => !s.Filled);
			if (slot == null) return false;
			slot.oven_id = oven_id;
			slot.grade = grade;
			slot.opening_until = null;
			return true;
		}
	}
}
