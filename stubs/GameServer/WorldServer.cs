// Stand-in for the game's world server: login, heartbeat, match-making, AI and friend matches, refresh requests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;

namespace GameServer
{
	/// <summary>One world connection and what the server knows of its player.</summary>
	public class WorldSession
	{
		public Conn Conn;
		public Account Account;     // null until C_LOGIN
		public ulong Idx;
		public DateTime? WaitingSince;
		public AiMatch Ai;
		public MatchRoom Room;
		public ulong FriendTarget;  // a friend-match request this player sent and that is still open
		public ulong FriendFrom;    // a friend-match request this player received and that is still open

		public void Send(PACKET_BASE p) { Conn.Send(p); }
	}

	public class AiMatch
	{
		public ulong BotIdx;
		public bool Started;
	}

	/// <summary>
	/// The world server on 127.0.0.1:port. Every handler runs under <see cref="Lock"/>; account changes also hold
	/// the account store's Sync (always taken after Lock, never before).
	/// </summary>
	public class WorldServer
	{
		/// <summary>Seconds a lone player waits in match-making before an AI match is offered.</summary>
		public static double AiWaitSeconds = 5;
		/// <summary>League points, exp and gold a match gives: win, lose, draw.</summary>
		public const int WinPoint = 30, LosePoint = 15, WinExp = 20, LoseExp = 10, DrawExp = 15, WinGold = 50, DrawGold = 20;

		internal readonly object Lock = new object();
		internal readonly Server Server;
		internal AccountStore Store { get { return Server.Accounts; } }
		internal StaticTables Tables { get { return Server.Tables; } }
		public int Port { get; private set; }

		readonly Listener m_Listener = new Listener();
		readonly Dictionary<ulong, WorldSession> m_Online = new Dictionary<ulong, WorldSession>();
		readonly List<WorldSession> m_Waiting = new List<WorldSession>();
		readonly Dictionary<string, MatchRoom> m_Rooms = new Dictionary<string, MatchRoom>();
		readonly Random m_Random = new Random();
		Timer m_Timer;
		int m_NextRoom = 1;
		ulong m_NextBot = 1;

		public WorldServer(Server server)
		{
			Server = server;
		}

		public void Start(int port)
		{
			Port = port;
			m_Listener.Start(port, OnAccept);
			m_Timer = new Timer(_ => Tick(), null, 250, 250);
		}

		public void Stop()
		{
			m_Timer?.Dispose();
			m_Timer = null;
			m_Listener.Stop();
		}

		/// <summary>Whether a player is logged in to the world server.</summary>
		public bool IsOnline(ulong user_idx)
		{
			lock (Lock) return m_Online.ContainsKey(user_idx);
		}

		void OnAccept(Conn c)
		{
			var s = new WorldSession { Conn = c };
			c.Tag = s;
			c.OnFrame = OnFrame;
			c.OnClosed = OnClosed;
			c.Send(Pkt.New(TCP_PACKET.S_NOTIFY_LOGIN));
		}

		void OnClosed(Conn c)
		{
			lock (Lock) Leave((WorldSession)c.Tag);
		}

		/// <summary>The player's connection is gone: offline, out of the queue, out of friend requests, away from a room.</summary>
		void Leave(WorldSession s)
		{
			m_Waiting.Remove(s);
			s.WaitingSince = null;
			s.Ai = null;
			CancelFriendRequests(s);
			if (s.Room != null)
			{
				var room = s.Room;
				s.Room = null;
				room.OnLeave(s);
			}
			if (s.Account != null && m_Online.TryGetValue(s.Idx, out var cur) && cur == s)
			{
				m_Online.Remove(s.Idx);
				lock (Store.Sync) s.Account.online = false;
			}
		}

		void OnFrame(Conn c, byte[] f)
		{
			lock (Lock)
			{
				var s = (WorldSession)c.Tag;
				if (c.IsClosed) return;
				TCP_PACKET id = Pkt.Id(f);
				if (id == TCP_PACKET.C_LOGIN) { Login(s, f); return; }
				if (s.Account == null) return;   // nothing else before login
				switch (id)
				{
				case TCP_PACKET.C_HEARTBEAT: break;
				case TCP_PACKET.C_REQUEST_MATCH: RequestMatch(s); break;
				case TCP_PACKET.C_CANCEL_MATCH: CancelMatch(s); break;
				case TCP_PACKET.C_AI_MATCH_START_SYN: AiStart(s); break;
				case TCP_PACKET.C_AI_MATCH_END: AiEnd(s, f); break;
				case TCP_PACKET.C_REQUEST_FRIEND_MATCH: RequestFriendMatch(s, f); break;
				case TCP_PACKET.C_RESPONSE_FRIEND_MATCH: ResponseFriendMatch(s, f); break;
				case TCP_PACKET.C_CREATE_FRIEND_MATCH_GAME: CreateFriendMatch(s, f); break;
				case TCP_PACKET.C_CANCEL_FRIEND_MATCH: CancelFriendMatch(s, f); break;
				case TCP_PACKET.PKT_C_REFRESH_REQUEST_SYN: RefreshRequest(s, f); break;
				case TCP_PACKET.C_JOIN_ROOM: JoinRoom(s, f); break;
				case TCP_PACKET.C_GAME_END:
					if (s.Room != null) s.Room.OnFrame(s, id, f);
					else s.Ai = null;
					break;
				default:
					if (s.Room != null) s.Room.OnFrame(s, id, f);
					break;
				}
			}
		}

		// ---- login ----

		void Login(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong idx = r.DecodeTulong(f);
			string token = r.DecodeTstring(f);
			r.DecodeTstring(f);   // nick name (the account's own is used)
			Account a = Store.Get(idx);
			bool ok;
			lock (Store.Sync) ok = a != null && (string.IsNullOrEmpty(a.access_token) || a.access_token == token);
			if (!ok)
			{
				var e = Pkt.New(TCP_PACKET.S_ERROR_ACK);
				e.Encode((int)Didaccino.ErrorType.STATUS_INVALID_ACESS_TOKEN);
				s.Send(e);
				return;
			}
			if (m_Online.TryGetValue(idx, out var old) && old != s)
			{
				// A reconnect: the old connection is dropped as if it had closed.
				Leave(old);
				old.Conn.OnClosed = null;
				old.Conn.Close();
			}
			if (s.Account != null && s.Idx != idx) Leave(s);
			s.Account = a;
			s.Idx = idx;
			m_Online[idx] = s;
			lock (Store.Sync) a.online = true;
			s.Send(Pkt.New(TCP_PACKET.S_LOGIN_ACK));
		}

		internal WorldSession Online(ulong idx)
		{
			return m_Online.TryGetValue(idx, out var s) ? s : null;
		}

		bool Busy(WorldSession s)
		{
			return s.Room != null || s.Ai != null || s.WaitingSince.HasValue;
		}

		// ---- random match and AI match ----

		void RequestMatch(WorldSession s)
		{
			if (Busy(s)) return;
			s.WaitingSince = DateTime.UtcNow;
			m_Waiting.Add(s);
			TryPair();
		}

		void TryPair()
		{
			while (m_Waiting.Count >= 2)
			{
				var a = m_Waiting[0];
				var b = m_Waiting[1];
				m_Waiting.RemoveRange(0, 2);
				a.WaitingSince = b.WaitingSince = null;
				OpenRoom("room" + (m_NextRoom++), a, b);
			}
		}

		void CancelMatch(WorldSession s)
		{
			m_Waiting.Remove(s);
			s.WaitingSince = null;
			s.Ai = null;
			if (s.Room != null && !s.Room.IsPlaying)
			{
				var room = s.Room;
				s.Room = null;
				room.OnLeave(s);
			}
			s.Send(Pkt.New(TCP_PACKET.S_CANCEL_MATCH_ACK));
			var echo = Pkt.New(TCP_PACKET.C_CANCEL_MATCH);
			echo.Encode(1);
			s.Send(echo);
		}

		void Tick()
		{
			try
			{
				lock (Lock)
				{
					DateTime now = DateTime.UtcNow;
					TryPair();
					foreach (var s in m_Waiting.ToList())
					{
						if (s.WaitingSince.HasValue && (now - s.WaitingSince.Value).TotalSeconds >= AiWaitSeconds)
						{
							m_Waiting.Remove(s);
							s.WaitingSince = null;
							OfferAiMatch(s);
						}
					}
					foreach (var room in m_Rooms.Values.ToList()) room.Tick(now);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("world tick: " + e);
			}
		}

		/// <summary>S_AI_MATCH_ACK: a bot of the player's league with four cookies of that league.</summary>
		void OfferAiMatch(WorldSession s)
		{
			var a = s.Account;
			int grade, point, level;
			string country;
			lock (Store.Sync)
			{
				grade = Math.Max(1, (int)a.l_grade);
				point = a.l_point;
				level = a.level;
				country = a.country_code ?? "";
			}
			var pool = new List<int>();
			foreach (var n in StaticTables.Arr(Tables.Root, "leagueinfo"))
				if (StaticTables.I(n, "grade") == grade) pool = StaticTables.Csv(StaticTables.S(n, "available_cookie"));
			if (pool.Count == 0) pool = Tables.CookieRarity.Keys.OrderBy(k => k).ToList();
			if (pool.Count == 0) pool.Add(1);
			var picks = new List<int>();
			var left = new List<int>(pool);
			for (int i = 0; i < 4; i++)
			{
				if (left.Count == 0) left = new List<int>(pool);
				int k = m_Random.Next(left.Count);
				picks.Add(left[k]);
				left.RemoveAt(k);
			}

			var ai = new AiMatch { BotIdx = 900000000UL + m_NextBot++ };
			s.Ai = ai;
			var p = Pkt.New(TCP_PACKET.S_AI_MATCH_ACK);
			p.Encode(ai.BotIdx);
			p.Encode((ushort)level);
			p.Encode((uint)grade);
			p.Encode(0);
			p.EncodeTstring("Bot" + (1000 + (int)(ai.BotIdx % 9000)));
			p.Encode(Math.Max(0, point + m_Random.Next(-20, 21)));
			p.EncodeTstring(country);
			p.Encode((uint)0);
			p.Encode((ulong)0);
			p.Encode((ushort)0);
			p.EncodeTstring("");
			p.Encode(picks[0]);
			p.Encode((ulong)0);
			p.Encode((ushort)4);
			for (int i = 0; i < 4; i++)
			{
				p.Encode((ushort)i);
				p.Encode((ushort)picks[i]);
				p.Encode((ushort)AiCookieLevel(point, Tables.Rarity(picks[i])));
			}
			s.Send(p);
		}

		/// <summary>cookie_ai_level_table: the first row whose l_point is at or above the player's, column rarity{r}.</summary>
		int AiCookieLevel(int l_point, int rarity)
		{
			System.Text.Json.Nodes.JsonNode row = null;
			foreach (var n in StaticTables.Arr(Tables.Root, "cookie_ai_level_table"))
			{
				row = n;
				if (l_point <= StaticTables.I(n, "l_point")) break;
			}
			int level = row == null ? 1 : StaticTables.I(row, "rarity" + rarity);
			return Math.Max(1, level);
		}

		void AiStart(WorldSession s)
		{
			if (s.Ai == null) return;
			s.Ai.Started = true;
			s.Send(Pkt.New(TCP_PACKET.S_AI_MATCH_START_ACK));
		}

		void AiEnd(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			int result = r.DecodeTint(f);
			int endType = r.DecodeTint(f);
			byte myGoals = r.DecodeTbyte(f);
			byte aiGoals = r.DecodeTbyte(f);
			r.DecodeTint(f);                 // own dead cookies
			r.DecodeTint(f);                 // seconds played
			r.DecodeTint(f);                 // AI dead cookies
			bool first = r.DecodeTint(f) == 1;
			if (s.Ai == null) return;
			s.Ai = null;
			if (result < 0 || result > 2) result = 0;
			byte s1 = first ? myGoals : aiGoals, s2 = first ? aiGoals : myGoals;
			SendResult(s, s.Account, (byte)result, (ushort)endType, s1, s2, myGoals);
		}

		// ---- results ----

		/// <summary>
		/// Writes a match result to the account (league points, exp, level, gold, a league oven in a free slot on a win,
		/// counts, missions, club points) and, when s is connected, sends S_NOTIFY_GAME_RESULT, S_UPDATE_CLUB_POINT
		/// and S_COMPLETE_MISSION_ACK. result: 0 draw, 1 win, 2 lose.
		/// </summary>
		internal void SendResult(WorldSession s, Account a, byte result, ushort endType, byte score1P, byte score2P, int goals)
		{
			int delta, gold, l_point, exp, club_goals = goals;
			byte grade, level, ovenType = 0;
			ulong club_idx;
			List<int> missions;
			lock (Store.Sync)
			{
				delta = result == 1 ? WinPoint : result == 2 ? -Math.Min(LosePoint, a.l_point) : 0;
				gold = result == 1 ? WinGold : result == 0 ? DrawGold : 0;
				a.AddLeaguePoint(delta, Tables);
				Tables.AddExp(a, result == 1 ? WinExp : result == 2 ? LoseExp : DrawExp);
				a.gold += gold;
				a.total_count++;
				a.total_goal_count += goals;
				if (result == 1)
				{
					a.win_count++;
					a.AddLeagueOvenCount(1, Tables);
					var oven = Tables.OvenFor(OvenKind.League, a.l_grade);
					if (oven != null && a.AddInventoryOven(oven.id, a.l_grade)) ovenType = (byte)OvenKind.League;
				}
				else if (result == 2) a.lose_count++;
				a.prev_room_id = "0";
				missions = MissionProgress(a, 1, result == 1 ? 1 : 0);
				missions.AddRange(MissionProgress(a, 2, goals));
				l_point = a.l_point;
				exp = a.exp;
				grade = a.l_grade;
				level = (byte)a.level;
				club_idx = a.club_idx;
				if (club_idx != 0 && Store.Clubs.TryGetValue(club_idx, out var club))
				{
					club.point = Math.Max(0, club.point + delta);
					club.goal_count += goals;
				}
				else club_idx = 0;
			}
			if (s == null || s.Conn.IsClosed) return;

			var p = Pkt.New(TCP_PACKET.S_NOTIFY_GAME_RESULT);
			p.Encode(result);
			p.Encode(endType);
			p.Encode(score1P);
			p.Encode(score2P);
			p.Encode(l_point);
			p.Encode(exp);
			p.Encode(grade);
			p.Encode(level);
			p.Encode(ovenType);
			p.Encode(delta);
			p.Encode((ushort)(gold > 0 ? 1 : 0));
			if (gold > 0)
			{
				p.Encode((ushort)Cost.GOLD);
				p.Encode((ushort)0);
				p.Encode((ushort)Math.Min(gold, 32767));
			}
			s.Send(p);

			if (club_idx != 0)
			{
				var c = Pkt.New(TCP_PACKET.S_UPDATE_CLUB_POINT);
				c.Encode(club_idx);
				c.Encode(delta);
				c.Encode((byte)Math.Min(club_goals, 255));
				s.Send(c);
			}
			if (missions.Count > 0)
			{
				var m = Pkt.New(TCP_PACKET.S_COMPLETE_MISSION_ACK);
				m.Encode((ushort)missions.Count);
				foreach (int id in missions) m.Encode(id);
				s.Send(m);
			}
		}

		/// <summary>Counts progress on the open missions of a category; returns the ids this completes. Holds Store.Sync.</summary>
		List<int> MissionProgress(Account a, int category, int amount)
		{
			var done = new List<int>();
			if (amount <= 0) return done;
			foreach (var m in a.missions.Values)
			{
				if (m.status != 0 || !Tables.Missions.TryGetValue(m.mission_id, out var info) || StaticTables.I(info, "category") != category)
					continue;
				m.mission_result += amount;
				if (m.mission_result >= StaticTables.I(info, "goal_count"))
				{
					m.status = 1;
					done.Add(m.mission_id);
				}
			}
			return done;
		}

		// ---- rooms ----

		internal void OpenRoom(string key, WorldSession host, WorldSession guest)
		{
			if (m_Rooms.TryGetValue(key, out var old)) old.Close();
			var room = new MatchRoom(this, key, host, guest);
			m_Rooms[key] = room;
			room.Open();
		}

		internal void RemoveRoom(MatchRoom room)
		{
			if (m_Rooms.TryGetValue(room.Key, out var r) && r == room) m_Rooms.Remove(room.Key);
		}

		void JoinRoom(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			string token = r.DecodeTstring(f);
			string key = r.DecodeTstring(f);
			bool rejoin = r.DecodeTbool(f);
			if (!m_Rooms.TryGetValue(key ?? "", out var room) || !room.Has(s.Idx))
			{
				// The room is gone (finished or closed): the client leaves it.
				s.Send(Pkt.New(TCP_PACKET.S_ROOM_OUT_PLAYER_ACK));
				return;
			}
			m_Waiting.Remove(s);
			s.WaitingSince = null;
			s.Ai = null;
			room.OnJoin(s, token, rejoin);
		}

		// ---- friend match ----

		void RequestFriendMatch(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong target = r.DecodeTulong(f);
			string info = r.DecodeTstring(f);
			var t = Online(target);
			int err = 0;
			if (t == null || target == s.Idx) err = (int)Didaccino.ErrorType.STATUS_OFFLINE_PLAYER;
			else if (Busy(t) || t.FriendFrom != 0 || t.FriendTarget != 0) err = (int)Didaccino.ErrorType.STATUS_MATCH_ALREADY;
			if (err != 0)
			{
				FriendMatchAck(s, target, err, false);
				return;
			}
			CancelFriendRequests(s);
			s.FriendTarget = target;
			t.FriendFrom = s.Idx;
			var p = Pkt.New(TCP_PACKET.S_NOTIFY_FRIEND_MATCH);
			p.Encode(s.Idx);
			p.EncodeTstring(info);
			t.Send(p);
		}

		void FriendMatchAck(WorldSession to, ulong opponent, int err, bool accepted)
		{
			var p = Pkt.New(TCP_PACKET.S_NOTIFY_FRIEND_MATCH_ACK);
			p.Encode(opponent);
			p.Encode(err);
			p.Encode(accepted);
			to.Send(p);
		}

		void ResponseFriendMatch(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong from = r.DecodeTulong(f);
			int err = r.DecodeTint(f);
			bool accepted = r.DecodeTbool(f);
			var req = Online(from);
			if (s.FriendFrom == from) s.FriendFrom = 0;
			if (req == null || req.FriendTarget != s.Idx) return;
			if (!accepted) req.FriendTarget = 0;
			else s.FriendFrom = from;   // kept until the requester creates the game
			FriendMatchAck(req, s.Idx, accepted ? (int)Didaccino.ErrorType.STATUS_OK : err, accepted);
		}

		void CreateFriendMatch(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong opponent = r.DecodeTulong(f);
			var o = Online(opponent);
			bool ok = o != null && s.FriendTarget == opponent && o.FriendFrom == s.Idx && o.Room == null && s.Room == null;
			s.FriendTarget = 0;
			if (o != null && o.FriendFrom == s.Idx) o.FriendFrom = 0;
			if (!ok)
			{
				s.Send(Pkt.New(TCP_PACKET.S_ROOM_OUT_PLAYER_ACK));
				return;
			}
			foreach (var x in new[] { s, o })
			{
				m_Waiting.Remove(x);
				x.WaitingSince = null;
				x.Ai = null;
			}
			// The requester's client names the room "<own user_idx>withRoom" itself.
			OpenRoom(string.Format("{0}withRoom", s.Idx), s, o);
		}

		void CancelFriendMatch(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong friend = r.DecodeTulong(f);
			var o = Online(friend);
			if (s.FriendTarget == friend) s.FriendTarget = 0;
			if (s.FriendFrom == friend) s.FriendFrom = 0;
			if (o == null) return;
			if (o.FriendFrom == s.Idx) o.FriendFrom = 0;
			if (o.FriendTarget == s.Idx) o.FriendTarget = 0;
			o.Send(Pkt.New(TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK));
		}

		/// <summary>Drops the open friend-match requests of s, telling the other side.</summary>
		void CancelFriendRequests(WorldSession s)
		{
			foreach (ulong other in new[] { s.FriendTarget, s.FriendFrom })
			{
				if (other == 0) continue;
				var o = Online(other);
				if (o == null) continue;
				bool linked = false;
				if (o.FriendFrom == s.Idx) { o.FriendFrom = 0; linked = true; }
				if (o.FriendTarget == s.Idx) { o.FriendTarget = 0; linked = true; }
				if (linked) o.Send(Pkt.New(TCP_PACKET.S_CANCEL_FRIEND_MATCH_ACK));
			}
			s.FriendTarget = s.FriendFrom = 0;
		}

		// ---- club invitation refresh ----

		void RefreshRequest(WorldSession s, byte[] f)
		{
			var r = Pkt.Reader(f);
			ulong other = r.DecodeTulong(f);
			r.DecodeTint(f);   // RefreshType (clubInvite)
			var o = Online(other);
			if (o == null) return;
			var p = Pkt.New(TCP_PACKET.PKT_S_REFRESH_REQUEST_ACK);
			p.Encode((int)ServerRespons.RECV_SUCCESS);
			o.Send(p);
		}
	}
}
