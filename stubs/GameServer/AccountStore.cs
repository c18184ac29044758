// Stand-in for the game's web API: the in-memory accounts and clubs the web API and the TCP servers share.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class ClubHistory
	{
		public ulong history_idx;
		public ulong user_idx;
		public string user_nick_name;
		public int content_type;
		public string content = "";
		public int cookie_id, support_max, support_count;   // a cookie request's cookie and progress
	}

	public class Club
	{
		public ulong club_idx;
		public string name = "";
		public string explanation = "";
		public int mark;
		public string region = "";
		public int join_condition;
		public int secret;                 // 0 open, 1 secret
		public int point;
		public int goal_count;
		public string identify_code = "";
		public ushort shard_id = 1;
		/// <summary>Member user_idx -> authority (3 = master).</summary>
		public Dictionary<ulong, int> members = new Dictionary<ulong, int>();
		public List<ClubHistory> history = new List<ClubHistory>();
	}

	/// <summary>
	/// All accounts and clubs. Every read or change of an account or club holds <see cref="Sync"/>
	/// (one lock for the whole store): <c>lock (store.Sync) { ... }</c>.
	/// </summary>
	public class AccountStore
	{
		public readonly object Sync = new object();
		public const int StartGold = 5000, StartJewel = 300;
		/// <summary>Whether new accounts start with the tutorial done (isTutorial 1). Tests may set it false.</summary>
		public static bool StartTutorialDone = true;
		/// <summary>Whether the daily-attendance event runs (its table in the event bundle: the daily popup at a day's first
		/// start). Off unless the server is started with --attend or a test sets it.</summary>
		public bool AttendanceEvent;

		public StaticTables Tables { get; private set; }
		public readonly Dictionary<ulong, Account> ByIdx = new Dictionary<ulong, Account>();
		public readonly Dictionary<ulong, Club> Clubs = new Dictionary<ulong, Club>();
		/// <summary>Lowest app version allowed to log in ("0.0.0" = any).</summary>
		public string MinVersion = "0.0.0";
		public string StoreUrl = "127.0.0.1/store";

		ulong m_NextUser = 1000;
		ulong m_NextClub = 100;
		ulong m_NextMail = 1;
		ulong m_NextHistory = 1;
		readonly Random m_Random = new Random();

		public AccountStore(StaticTables tables)
		{
			Tables = tables;
		}

		public IEnumerable<Account> All { get { return ByIdx.Values; } }

		public Account Get(ulong user_idx)
		{
			lock (Sync) return ByIdx.TryGetValue(user_idx, out var a) ? a : null;
		}

		/// <summary>The account of the SDK's user id, whichever way that user logged in (a guest later bound to Facebook keeps it).</summary>
		public Account FindByPubId(string pub_id, int login_type)
		{
			lock (Sync) return ByIdx.Values.FirstOrDefault(a => a.pub_id == pub_id);
		}

		public Account FindByToken(string access_token)
		{
			if (string.IsNullOrEmpty(access_token)) return null;
			lock (Sync) return ByIdx.Values.FirstOrDefault(a => a.access_token == access_token);
		}

		public Account FindByNick(string nick)
		{
			lock (Sync) return ByIdx.Values.FirstOrDefault(a => a.nick_name.Length > 0 && string.Equals(a.nick_name, nick, StringComparison.OrdinalIgnoreCase));
		}

		public Account FindByCode(string code)
		{
			code = (code ?? "").TrimStart('#');
			lock (Sync) return ByIdx.Values.FirstOrDefault(a => string.Equals(a.identify_code, code, StringComparison.OrdinalIgnoreCase));
		}

		public Club GetClub(ulong club_idx)
		{
			lock (Sync) return Clubs.TryGetValue(club_idx, out var c) ? c : null;
		}

		public ulong NextMailIdx() { lock (Sync) return m_NextMail++; }
		public ulong NextHistoryIdx() { lock (Sync) return m_NextHistory++; }
		public int RandomInt(int min, int maxInclusive) { lock (m_Random) return m_Random.Next(min, maxInclusive + 1); }

		/// <summary>A new account: starting gold and jewels, cookies 1-5, three decks, free and league ovens, a league oven in the inventory, two gift mails.</summary>
		public Account Create(string pub_id, int login_type)
		{
			lock (Sync)
			{
				var t = Tables;
				var a = new Account
				{
					user_idx = m_NextUser++,
					pub_id = pub_id,
					login_type = login_type,
					gold = StartGold,
					jewel = StartJewel,
					tutorial_done = StartTutorialDone,
				};
				a.identify_code = (a.user_idx * 7919 % 900000 + 100000).ToString();
				foreach (ushort id in new ushort[] { 1, 2, 3, 4, 5 })
					if (t.CookieRarity.ContainsKey(id)) a.AddCookie(id, 1);
				for (int d = 1; d <= 3; d++)
					a.decks.Add(new AccountDeck { deck_num = d, formation_num = 1, c_ids = new List<ushort> { 1, 2, 3, 4 } });
				foreach (var f in t.Formations)
					if (f.shop_id == 0 && f.user_level <= a.level) a.formations.Add(f.id);
				var free = t.OvenFor(OvenKind.Free, a.l_grade);
				if (free != null) a.ovens[free.id] = new AccountOven { oven_id = free.id };
				var league = t.OvenFor(OvenKind.League, a.l_grade);
				if (league != null) a.ovens[league.id] = new AccountOven { oven_id = league.id };
				for (int i = 0; i < 4; i++) a.slots.Add(new InventorySlot());
				if (league != null) a.AddInventoryOven(league.id, a.l_grade);
				var normal = t.OvenFor(OvenKind.Normal, a.l_grade);
				if (normal != null)
					a.mails.Add(new Mail { mail_idx = m_NextMail++, recv_type = 1, reward_oven_id = normal.id, title_key = "mail_welcome" });
				a.mails.Add(new Mail { mail_idx = m_NextMail++, recv_type = 0, reward_oven_id = OvenKind.Event, title_key = "mail_gift",
					goods = new List<Goods> { new Goods(Cost.GOLD, 0, 500), new Goods(Cost.JEWEL, 0, 50) } });
				foreach (var m in t.Missions.Values)
				{
					int id = StaticTables.I(m, "id");
					a.missions[id] = new AccountMission { mission_id = id };
				}
				a.events[1] = new AccountEventItem { event_idx = 1, condition = 1, status = 1 };   // daily: log in
				a.events[2] = new AccountEventItem { event_idx = 2, condition = 3, status = 0 };   // connect: win matches
				a.events[3] = new AccountEventItem { event_idx = 3, condition = 100, status = 0 }; // charge: buy jewels
				ByIdx[a.user_idx] = a;
				return a;
			}
		}

		public Club CreateClub(Account owner, string name)
		{
			lock (Sync)
			{
				var c = new Club { club_idx = m_NextClub++, name = name };
				c.identify_code = (c.club_idx * 4099 % 900000 + 100000).ToString();
				c.members[owner.user_idx] = 3;
				Clubs[c.club_idx] = c;
				return c;
			}
		}

		public void AddHistory(Club club, Account who, int content_type, string content)
		{
			lock (Sync)
			{
				club.history.Add(new ClubHistory { history_idx = m_NextHistory++, user_idx = who == null ? 0 : who.user_idx,
					user_nick_name = who == null ? "" : who.nick_name, content_type = content_type, content = content ?? "" });
			}
		}
	}
}
