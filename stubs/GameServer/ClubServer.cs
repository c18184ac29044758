// Stand-in for the game's club server: login, heartbeat, chat and cookie requests to the club, cookie support, points, mark.
using System;
using System.Collections.Generic;
using System.Linq;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;

namespace GameServer
{
	public class ClubSession
	{
		public Conn Conn;
		public Account Account;   // null until C_CLUB_LOGIN
		public ulong Idx;
		public ulong ClubIdx;     // the club last seen on the account (kept for a leave or break-up chat)
	}

	/// <summary>An open cookie request of a member (a C_CLUB_CHAT of type request).</summary>
	public class CookieRequest
	{
		public ulong HistoryIdx, ClubIdx, UserIdx;
		public ushort CookieId;
		public int Max, Count;
	}

	/// <summary>The club server on 127.0.0.1:port. Handlers run under Lock; account changes also hold the store's Sync.</summary>
	public class ClubServer
	{
		readonly object Lock = new object();
		readonly Server m_Server;
		readonly Listener m_Listener = new Listener();
		readonly Dictionary<ulong, ClubSession> m_Online = new Dictionary<ulong, ClubSession>();
		/// <summary>Open cookie requests by history idx.</summary>
		public readonly Dictionary<ulong, CookieRequest> Requests = new Dictionary<ulong, CookieRequest>();

		AccountStore Store { get { return m_Server.Accounts; } }
		StaticTables Tables { get { return m_Server.Tables; } }

		public ClubServer(Server server)
		{
			m_Server = server;
		}

		public void Start(int port)
		{
			m_Listener.Start(port, c =>
			{
				c.Tag = new ClubSession { Conn = c };
				c.OnFrame = OnFrame;
				c.OnClosed = OnClosed;
				c.Send(Pkt.New(TCP_PACKET.S_CLUB_ACCEPT_SERVER));
			});
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		void OnClosed(Conn c)
		{
			lock (Lock)
			{
				var s = (ClubSession)c.Tag;
				if (s.Account != null && m_Online.TryGetValue(s.Idx, out var cur) && cur == s) m_Online.Remove(s.Idx);
			}
		}

		void OnFrame(Conn c, byte[] f)
		{
			lock (Lock)
			{
				var s = (ClubSession)c.Tag;
				TCP_PACKET id = Pkt.Id(f);
				if (id == TCP_PACKET.C_CLUB_LOGIN) { Login(s, f); return; }
				if (s.Account == null) return;
				switch (id)
				{
				case TCP_PACKET.C_CLUB_HEARTBEAT: break;
				case TCP_PACKET.C_CLUB_CHAT: Chat(s, f); break;
				case TCP_PACKET.C_CLUB_SUPPORT_COOKIE: Support(s, f); break;
				case TCP_PACKET.C_CLUB_POINT_REFRESH_SYN: PointRefresh(s, f); break;
				case TCP_PACKET.C_CLUB_CHANGE_MARK_SYN: ChangeMark(s, f); break;
				}
			}
		}

		void Login(ClubSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong idx = r.DecodeTulong(f);
			string token = r.DecodeTstring(f);
			Account a = Store.Get(idx);
			bool ok;
			lock (Store.Sync) ok = a != null && (string.IsNullOrEmpty(a.access_token) || a.access_token == token);
			if (ok)
			{
				if (m_Online.TryGetValue(idx, out var old) && old != s) old.Conn.Close();
				s.Account = a;
				s.Idx = idx;
				m_Online[idx] = s;
				ClubOf(s);
			}
			var ack = Pkt.New(TCP_PACKET.S_CLUB_LOGIN_ACK);
			ack.Encode(ok);
			s.Conn.Send(ack);
		}

		ulong ClubOf(ClubSession s)
		{
			lock (Store.Sync) if (s.Account.club_idx != 0) s.ClubIdx = s.Account.club_idx;
			return s.ClubIdx;
		}

		/// <summary>The connected members of a club (and the sender, who may have just left it).</summary>
		List<ClubSession> Members(ulong club_idx, ClubSession sender)
		{
			var list = new List<ClubSession>();
			lock (Store.Sync)
				foreach (var x in m_Online.Values)
					// a member just kicked (or whose club was broken up) still hears of it
					if (x == sender || (club_idx != 0 && (x.Account.club_idx == club_idx || (x.Account.club_idx == 0 && x.ClubIdx == club_idx)))) list.Add(x);
			if (sender != null && !list.Contains(sender)) list.Add(sender);
			return list;
		}

		void Broadcast(ulong club_idx, ClubSession sender, PACKET_BASE p)
		{
			byte[] frame = Pkt.Bytes(p);
			foreach (var x in Members(club_idx, sender)) x.Conn.Send(frame);
		}

		void Error(ClubSession s, ClubErrorType e)
		{
			var p = Pkt.New(TCP_PACKET.S_CLUB_CHAT_ERROR_ACK);
			p.Encode((int)e);
			s.Conn.Send(p);
		}

		/// <summary>league_support_cookie row for a league grade and cookie rarity: (max_count, reward_gold).</summary>
		(int max, int gold) SupportRule(int grade, int rarity)
		{
			System.Text.Json.Nodes.JsonNode any = null;
			foreach (var n in StaticTables.Arr(Tables.Root, "league_support_cookie"))
			{
				if (StaticTables.I(n, "cookie_rarity") != rarity) continue;
				any = any ?? n;
				if (StaticTables.I(n, "league_grade") == grade) { any = n; break; }
			}
			if (any == null) return (1, 0);
			return (Math.Max(1, StaticTables.I(any, "max_count")), StaticTables.I(any, "reward_gold"));
		}

		/// <summary>C_CLUB_CHAT: a new history entry sent to the club's members, the sender included.</summary>
		void Chat(ClubSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ushort type = r.DecodeTushort(f);
			string content = r.DecodeTstring(f);
			int cookie_id = r.DecodeTint(f);
			ulong club_idx = ClubOf(s);
			if (club_idx == 0) return;

			var a = s.Account;
			ulong hidx = Store.NextHistoryIdx();
			int max = 0, grade = 0;
			ulong replaced = 0;
			string nick;
			ushort shard = 1;
			lock (Store.Sync)
			{
				nick = a.nick_name ?? "";
				Store.Clubs.TryGetValue(club_idx, out var club);
				if (club != null)
				{
					shard = club.shard_id;
					club.members.TryGetValue(a.user_idx, out grade);
				}
				if (type == (ushort)ClubChat.request)
				{
					max = SupportRule(Math.Max(1, (int)a.l_grade), Tables.Rarity(cookie_id)).max;
					// one open request per member: a new one replaces the old
					var old = Requests.Values.FirstOrDefault(x => x.UserIdx == a.user_idx && x.ClubIdx == club_idx);
					if (old != null)
					{
						replaced = old.HistoryIdx;
						Requests.Remove(old.HistoryIdx);
						club?.history.RemoveAll(h => h.history_idx == old.HistoryIdx);
					}
					Requests[hidx] = new CookieRequest { HistoryIdx = hidx, ClubIdx = club_idx, UserIdx = a.user_idx, CookieId = (ushort)cookie_id, Max = max };
				}
				if (club != null && type != (ushort)ClubChat.authority && type != (ushort)ClubChat.breakup)
					club.history.Add(new ClubHistory { history_idx = hidx, user_idx = a.user_idx, user_nick_name = nick, content_type = type, content = content ?? "",
						cookie_id = cookie_id, support_max = max });
			}

			var p = Pkt.New(TCP_PACKET.S_CLUB_CHAT_ACK);
			p.Encode(hidx);
			p.Encode(a.user_idx);
			p.EncodeTstring(nick);
			p.Encode((int)shard);
			p.Encode(grade);
			p.Encode(type);
			p.EncodeTstring(content ?? "");
			p.Encode(cookie_id);
			p.Encode(max);
			p.Encode(replaced);
			Broadcast(club_idx, s, p);
		}

		/// <summary>
		/// C_CLUB_SUPPORT_COOKIE: one cookie moves from the supporter to the requester, the supporter gets the gold
		/// reward; S_CLUB_SUPPORT_COOKIE_ACK goes to the club's members (both sides included).
		/// </summary>
		void Support(ClubSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong hidx = r.DecodeTulong(f);
			ulong club_idx = ClubOf(s);
			if (!Requests.TryGetValue(hidx, out var req) || req.ClubIdx != club_idx || req.UserIdx == s.Idx || req.Count >= req.Max)
			{
				Error(s, ClubErrorType.CLUB_ERROR_SUPPORT);
				return;
			}
			var sup = s.Account;
			var recv = Store.Get(req.UserIdx);
			int gold, have;
			string recvNick, supNick;
			lock (Store.Sync)
			{
				if (recv == null || !sup.cookies.TryGetValue(req.CookieId, out var mine) || mine.count <= 1)
				{
					Error(s, ClubErrorType.CLUB_ERROR_SUPPORT);
					return;
				}
				mine.count--;
				have = mine.count;
				recv.AddCookie(req.CookieId, 1);
				gold = SupportRule(Math.Max(1, (int)sup.l_grade), Tables.Rarity(req.CookieId)).gold;
				sup.gold += gold;
				sup.supply_count++;
				req.Count++;
				if (Store.Clubs.TryGetValue(club_idx, out var club))
					foreach (var h in club.history)
						if (h.history_idx == hidx) h.support_count = req.Count;
				recv.support_cookies.Add(new SupportCookie { id = Store.NextHistoryIdx(), cookie_id = req.CookieId, count = 1, history_idx = hidx, sender_nick_name = sup.nick_name ?? "" });
				recvNick = recv.nick_name ?? "";
				supNick = sup.nick_name ?? "";
			}
			if (req.Count >= req.Max) Requests.Remove(hidx);

			var p = Pkt.New(TCP_PACKET.S_CLUB_SUPPORT_COOKIE_ACK);
			p.Encode(hidx);
			p.Encode(req.UserIdx);          // the requester, who gets the cookie
			p.EncodeTstring(recvNick);
			p.Encode((int)req.CookieId);
			p.Encode(req.Count);            // read by the client as the request's new support count
			p.Encode(have);                 // the supporter's copies left
			p.Encode(s.Idx);                // the supporter, who gets the gold
			p.EncodeTstring(supNick);
			p.Encode(gold);
			Broadcast(club_idx, s, p);
		}

		/// <summary>C_CLUB_POINT_REFRESH_SYN: a member's match changed the club's points (the world server wrote them); the members are told.</summary>
		void PointRefresh(ClubSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			r.DecodeTulong(f);   // club_idx as the client knows it; the account's own club is used
			int point = r.DecodeTint(f);
			int goal = r.DecodeTint(f);
			ulong club_idx = ClubOf(s);
			if (club_idx == 0) return;
			var p = Pkt.New(TCP_PACKET.S_CLUB_POINT_REFRESH_ACK);
			p.Encode(point);
			p.Encode(goal);
			Broadcast(club_idx, s, p);
		}

		/// <summary>C_CLUB_CHANGE_MARK_SYN: the club's mark is set and sent to the members.</summary>
		void ChangeMark(ClubSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			byte mark = r.DecodeTbyte(f);
			ulong club_idx = ClubOf(s);
			if (club_idx == 0) return;
			lock (Store.Sync)
			{
				if (Store.Clubs.TryGetValue(club_idx, out var club)) club.mark = mark;
			}
			var p = Pkt.New(TCP_PACKET.S_CLUB_CHANGE_MARK_ACK);
			p.Encode(mark);
			Broadcast(club_idx, s, p);
		}
	}
}
