// Stand-in for the game's world server: a two-player match room (join, load, ready, start, turns, relay, resync, result).
using System;
using System.Linq;
using GAME_COMMONHEADPACKET;
using GAME_PROTOCOL;

namespace GameServer
{
	public class RoomPlayer
	{
		public ulong Idx;
		public Account Account;
		public WorldSession Session;   // null while the player is away (paused or disconnected)
		public bool Joined, Loaded, Ready, Started, TurnDone, Left;
		public bool Away;
		public DateTime AwaySince;
		public bool Rejoining;          // joined again during play; gets the room resynced after loading
	}

	/// <summary>
	/// A room of two players; P[0] is the host (1P, plays the first turn), P[1] the guest (2P). Every method runs
	/// under the world server's lock.
	/// </summary>
	public class MatchRoom
	{
		enum Phase { Joining, Ready, Starting, Playing, Ended }

		/// <summary>Seconds: to join and load, to wait for the other's start or turn end, for an away player to return.</summary>
		public static double JoinTimeout = 60, StartWait = 15, TurnEndWait = 20, AwayLimit = 30;

		// S_CHANGE_ROOM_STATE_ACK states (the client's ROOM_SESSION_STATE)
		const int STATE_APP_PAUSE = 3;

		readonly WorldServer W;
		public readonly string Key;
		public readonly RoomPlayer[] P;
		Phase m_Phase = Phase.Joining;
		readonly DateTime m_Created = DateTime.UtcNow;
		DateTime m_StartAt;
		DateTime? m_FirstStart, m_FirstTurnEnd;
		int m_GameTimeMs = 180000, m_MatchScore = 3, m_Grade = 1;
		readonly byte[] m_Goals = new byte[2];
		ulong m_TurnUser;
		ulong m_TurnGoal;   // scorer of the current turn's goal (0 = none)

		public MatchRoom(WorldServer w, string key, WorldSession host, WorldSession guest)
		{
			W = w;
			Key = key;
			P = new[] { NewPlayer(host), NewPlayer(guest) };
			host.Room = this;
			guest.Room = this;
			lock (W.Store.Sync) m_Grade = Math.Max(1, (int)host.Account.l_grade);
			foreach (var n in StaticTables.Arr(W.Tables.Root, "multiplayer_rule"))
			{
				if (StaticTables.I(n, "gm_multiplayer_league_grade") != m_Grade) continue;
				m_GameTimeMs = Math.Max(10, StaticTables.I(n, "gm_multiplayer_game_time")) * 1000;
				m_MatchScore = Math.Max(1, StaticTables.I(n, "gm_mutliplayer_rule_match_score"));
			}
		}

		static RoomPlayer NewPlayer(WorldSession s)
		{
			return new RoomPlayer { Idx = s.Idx, Account = s.Account, Session = s };
		}

		public bool IsPlaying { get { return m_Phase == Phase.Playing; } }

		public bool Has(ulong idx) { return P.Any(p => p.Idx == idx); }

		RoomPlayer Of(WorldSession s) { return P.FirstOrDefault(p => p.Session == s); }
		RoomPlayer Other(RoomPlayer p) { return p == P[0] ? P[1] : P[0]; }

		static void Send(RoomPlayer p, PACKET_BASE pkt)
		{
			if (p.Session != null) p.Session.Send(pkt);
		}

		void SendBoth(Func<PACKET_BASE> make)
		{
			foreach (var p in P) Send(p, make());
		}

		/// <summary>Both players are told to join the room on this server.</summary>
		public void Open()
		{
			foreach (var p in P)
			{
				var m = Pkt.New(TCP_PACKET.S_NOTIFY_SERVER_MOVE_AND_JOIN_ROOM_ACK);
				m.EncodeTstring("127.0.0.1");
				m.Encode((uint)W.Port);
				m.EncodeTstring(Key);
				Send(p, m);
			}
		}

		public void OnJoin(WorldSession s, string token, bool rejoin)
		{
			var p = P.First(x => x.Idx == s.Idx);
			if (p.Session != null && p.Session != s) p.Session.Room = null;
			p.Session = s;
			s.Room = this;
			if (m_Phase == Phase.Playing)
			{
				p.Away = false;
				p.Rejoining = true;
				p.Loaded = false;
			}
			else if (m_Phase == Phase.Ended) return;
			p.Joined = true;

			var ack = Pkt.New(TCP_PACKET.S_JOIN_ROOM_ACK);
			ack.EncodeTstring(token ?? "");
			ack.Encode((int)ServerRespons.RECV_SUCCESS);
			Send(p, ack);
			Send(p, GameLoad(Other(p)));
		}

		/// <summary>S_GAME_LOAD_ACK: the opponent's profile and current deck, the rule grade and the host.</summary>
		PACKET_BASE GameLoad(RoomPlayer opp)
		{
			var a = opp.Account;
			var m = Pkt.New(TCP_PACKET.S_GAME_LOAD_ACK);
			lock (W.Store.Sync)
			{
				var deck = a.CurrentDeck;
				var cookies = a.DeckCookies();
				Club club = a.club_idx != 0 && W.Store.Clubs.TryGetValue(a.club_idx, out var c) ? c : null;
				m.Encode(a.user_idx);
				m.Encode((ushort)a.level);
				m.Encode((uint)m_Grade);
				m.Encode(deck == null ? 1 : deck.formation_num);
				m.EncodeTstring(a.nick_name ?? "");
				m.Encode(a.l_point);
				m.EncodeTstring(a.country_code ?? "");
				m.Encode(a.season_medal);
				m.Encode(club == null ? 0UL : club.club_idx);
				m.Encode((ushort)(club == null ? 0 : club.mark));
				m.EncodeTstring(club == null ? "" : club.name);
				m.Encode((int)a.cookie_id);
				m.Encode(P[0].Idx);
				m.Encode((ushort)cookies.Count);
				for (int i = 0; i < cookies.Count; i++)
				{
					m.Encode((ushort)i);
					m.Encode(cookies[i]);
					m.Encode((ushort)a.CookieLevel(cookies[i]));
				}
			}
			return m;
		}

		public void OnFrame(WorldSession s, TCP_PACKET id, byte[] f)
		{
			var p = Of(s);
			if (p == null || m_Phase == Phase.Ended) return;
			var o = Other(p);
			switch (id)
			{
			case TCP_PACKET.C_LOADING_END:
				if (p.Rejoining)
				{
					StartResync(p);
					break;
				}
				p.Loaded = true;
				if (m_Phase == Phase.Joining && P.All(x => x.Loaded))
				{
					m_Phase = Phase.Ready;
					SendBoth(() =>
					{
						var m = Pkt.New(TCP_PACKET.S_NOTIFY_READY_GAME);
						m.Encode(WorldServer.WinPoint);
						m.Encode(WorldServer.LosePoint);
						m.Encode(P[0].Idx);
						return m;
					});
				}
				break;

			case TCP_PACKET.C_READY_GAME:
				p.Ready = true;
				if (m_Phase == Phase.Ready && P.All(x => x.Ready))
				{
					m_Phase = Phase.Starting;
					SendBoth(() => Pkt.New(TCP_PACKET.S_READY_GAME_ACK));
				}
				break;

			case TCP_PACKET.C_START_GAME:
				p.Started = true;
				if (m_Phase != Phase.Starting) break;
				if (!m_FirstStart.HasValue) m_FirstStart = DateTime.UtcNow;
				if (P.All(x => x.Started)) StartGame();
				break;

			// the turn owner's aim, shot and replay frames, the emoticons and a resync's room data go to the other
			case TCP_PACKET.C_SYNC_INDICATOR:
			case TCP_PACKET.C_SYNC_SHOOT:
			case TCP_PACKET.C_SYNC_OBJECT_SYN:
			case TCP_PACKET.C_SYNC_COOKIE_POSITION:
			case TCP_PACKET.C_EMOTICON:
			case TCP_PACKET.C_SYNC_ROOM:
				if (o.Session != null) o.Session.Conn.Send(f);
				break;

			case TCP_PACKET.C_CHECK_GOAL:
				// Only the turn owner simulates the shot, so its report decides the goal (C_GOAL_CHECK_2P_SYN,
				// the watcher's report, is not counted).
				if (m_Phase == Phase.Playing && p.Idx == m_TurnUser)
				{
					var r = Pkt.Reader(f);
					if (r.DecodeTushort(f) > 0) m_TurnGoal = ScorerOrZero(r.DecodeTulong(f));
				}
				break;

			case TCP_PACKET.C_REPLAY_END:
				if (m_Phase != Phase.Playing) break;
				ReplayEnd(p, f);
				break;

			case TCP_PACKET.C_APP_PAUSE:
				// The paused client waits as sync receiver; it is dropped so that it reconnects and rejoins
				// (its own reconnect-on-pause path), and the room is resynced from the other player then.
				if (m_Phase != Phase.Playing) break;
				s.Room = null;
				GoAway(p);
				s.Conn.Close();
				break;

			case TCP_PACKET.C_SYNC_END_ROOM:
				if (p.Rejoining)
				{
					// The rejoined player has applied the room: play goes on with a new turn for the one who stayed.
					p.Rejoining = false;
					m_FirstTurnEnd = null;
					m_TurnGoal = 0;
					foreach (var x in P) x.TurnDone = false;
					m_TurnUser = o.Idx;
					NextTurn();
				}
				break;

			case TCP_PACKET.C_GAME_END:
				p.Left = true;
				s.Room = null;
				p.Session = null;
				if (m_Phase != Phase.Playing) Abandon(o);
				else if (!o.Left) Finish(GAME_END_TYPE.PLAYER_OUT, o);
				break;
			}
		}

		ulong ScorerOrZero(ulong idx) { return Has(idx) ? idx : 0; }

		void StartGame()
		{
			m_Phase = Phase.Playing;
			m_StartAt = DateTime.UtcNow;
			m_TurnUser = P[0].Idx;
			lock (W.Store.Sync) foreach (var p in P) p.Account.prev_room_id = Key;
			SendBoth(() =>
			{
				var m = Pkt.New(TCP_PACKET.S_START_GAME_ACK);
				m.Encode(m_GameTimeMs);
				return m;
			});
		}

		int RemainingMs()
		{
			return m_GameTimeMs - (int)(DateTime.UtcNow - m_StartAt).TotalMilliseconds;
		}

		void ReplayEnd(RoomPlayer p, byte[] f)
		{
			var r = Pkt.Reader(f);
			r.DecodeTulong(f);
			r.DecodeTstring(f);
			byte isGoal = r.DecodeTbyte(f);
			ulong goalUser = r.DecodeTulong(f);
			// The turn owner's report decides the goal.
			if (isGoal != 0 && p.Idx == m_TurnUser) m_TurnGoal = ScorerOrZero(goalUser);
			p.TurnDone = true;
			if (!m_FirstTurnEnd.HasValue) m_FirstTurnEnd = DateTime.UtcNow;
			if (P.All(x => x.TurnDone || x.Session == null || x.Rejoining)) EndTurn();
		}

		/// <summary>Counts the turn's goal, then ends the match (goal target or time up) or gives the turn to the other.</summary>
		void EndTurn()
		{
			if (m_TurnGoal != 0)
			{
				int i = m_TurnGoal == P[0].Idx ? 0 : 1;
				if (m_Goals[i] < 255) m_Goals[i]++;
			}
			m_TurnGoal = 0;
			m_FirstTurnEnd = null;
			foreach (var x in P) x.TurnDone = false;
			if (m_Goals[0] >= m_MatchScore || m_Goals[1] >= m_MatchScore)
			{
				Finish(GAME_END_TYPE.GOAL, null);
				return;
			}
			if (RemainingMs() <= 0)
			{
				Finish(GAME_END_TYPE.NORMAL, null);
				return;
			}
			m_TurnUser = m_TurnUser == P[0].Idx ? P[1].Idx : P[0].Idx;
			NextTurn();
		}

		void NextTurn()
		{
			int ms = Math.Max(0, RemainingMs());
			SendBoth(() =>
			{
				var m = Pkt.New(TCP_PACKET.S_NOTIFY_NEXT_TURN);
				m.Encode(m_Goals[0]);
				m.Encode(m_Goals[1]);
				m.Encode(ms);
				m.Encode(m_TurnUser);
				return m;
			});
		}

		/// <summary>S_START_SYNC_ROOM_ACK: 1 to the player who stayed (sends the room), 2 to the rejoined one (receives).</summary>
		void StartResync(RoomPlayer p)
		{
			var o = Other(p);
			if (o.Session == null) return;
			var send = Pkt.New(TCP_PACKET.S_START_SYNC_ROOM_ACK);
			send.Encode(1);
			Send(o, send);
			var recv = Pkt.New(TCP_PACKET.S_START_SYNC_ROOM_ACK);
			recv.Encode(2);
			Send(p, recv);
		}

		void GoAway(RoomPlayer p)
		{
			p.Session = null;
			if (p.Away) return;
			p.Away = true;
			p.Rejoining = false;
			p.AwaySince = DateTime.UtcNow;
			var m = Pkt.New(TCP_PACKET.S_CHANGE_ROOM_STATE_ACK);
			m.Encode(STATE_APP_PAUSE);
			Send(Other(p), m);
		}

		/// <summary>The player's connection ended (or it cancelled before the start).</summary>
		public void OnLeave(WorldSession s)
		{
			var p = Of(s);
			if (p == null || m_Phase == Phase.Ended) return;
			if (m_Phase != Phase.Playing)
			{
				p.Session = null;
				p.Left = true;
				Abandon(Other(p));
				return;
			}
			GoAway(p);
		}

		/// <summary>Before the start: the room closes and the one left is told the opponent went (S_ROOM_OUT_PLAYER_ACK).</summary>
		void Abandon(RoomPlayer stay)
		{
			if (stay.Session != null && !stay.Left) Send(stay, Pkt.New(TCP_PACKET.S_ROOM_OUT_PLAYER_ACK));
			Close();
		}

		/// <summary>The result to both accounts and to the connected players; winner null = by goals.</summary>
		void Finish(GAME_END_TYPE endType, RoomPlayer winner)
		{
			if (m_Phase == Phase.Ended) return;
			m_Phase = Phase.Ended;
			for (int i = 0; i < 2; i++)
			{
				var p = P[i];
				byte result;
				if (winner != null) result = (byte)(winner == p ? 1 : 2);
				else if (m_Goals[0] == m_Goals[1]) result = 0;
				else result = (byte)((m_Goals[i] > m_Goals[1 - i]) ? 1 : 2);
				W.SendResult(p.Left ? null : p.Session, p.Account, result, (ushort)endType, m_Goals[0], m_Goals[1], m_Goals[i]);
			}
			Close();
		}

		public void Close()
		{
			m_Phase = Phase.Ended;
			foreach (var p in P)
			{
				if (p.Session != null && p.Session.Room == this) p.Session.Room = null;
				lock (W.Store.Sync) if (p.Account.prev_room_id == Key) p.Account.prev_room_id = "0";
			}
			W.RemoveRoom(this);
		}

		public void Tick(DateTime now)
		{
			switch (m_Phase)
			{
			case Phase.Joining:
			case Phase.Ready:
				if ((now - m_Created).TotalSeconds > JoinTimeout)
				{
					var stay = P.FirstOrDefault(x => x.Loaded) ?? P[0];
					Abandon(stay);
				}
				break;
			case Phase.Starting:
				if (m_FirstStart.HasValue && (now - m_FirstStart.Value).TotalSeconds > StartWait) StartGame();
				else if ((now - m_Created).TotalSeconds > JoinTimeout + StartWait) StartGame();
				break;
			case Phase.Playing:
				foreach (var p in P)
				{
					if (p.Away && (now - p.AwaySince).TotalSeconds > AwayLimit)
					{
						var o = Other(p);
						if (o.Away) Finish(GAME_END_TYPE.PLAYER_OUT, null);
						else Finish(GAME_END_TYPE.PLAYER_OUT, o);
						return;
					}
				}
				if (m_FirstTurnEnd.HasValue && (now - m_FirstTurnEnd.Value).TotalSeconds > TurnEndWait) EndTurn();
				else if (RemainingMs() < -60000 && !P.Any(x => x.Away)) Finish(GAME_END_TYPE.TIME_OVER, null);
				break;
			}
		}
	}
}
