// Stand-in for the game's web API: clubs (create, list, search, join, leave, manage, invite).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class WebApi
	{
		// ClubState: 0 None, 1 Normal, 4 Kick.  Authority: 0 member, 1 officer, 2 manager, 3 master.
		const int ClubNone = 0, ClubNormal = 1, ClubKick = 4, Master = 3, Manager = 2;
		const int ClubCreateGold = 1000, ClubCreateJewel = 100;

		void RegisterClub()
		{
			Auth("Club/getList", r => ClubList(m_Store.Clubs.Values.Where(c => RegionMatch(c, r.Str("club_region")))));
			Auth("Club/searchClubName", r => ClubList(m_Store.Clubs.Values.Where(c => c.name.IndexOf(r.Str("club_name").Trim(), StringComparison.OrdinalIgnoreCase) >= 0)));
			Auth("Club/searchClubCode", r => ClubList(m_Store.Clubs.Values.Where(c => c.identify_code == r.Str("club_code").Trim().TrimStart('#'))));
			Auth("Club/createClub", CreateClub);
			Auth("club/breakUpClub", BreakUpClub);
			Auth("Club/getClubInfo", r => new JsonObject { ["club"] = ClubInfoJson(ClubOf(r)) });
			Auth("Club/getClubLobby", r => new JsonObject { ["club"] = LobbyJson(MyClub(r), r.Account) });
			Auth("Club/setAuthority", SetAuthority);
			Auth("Club/setClubStateNone", r => { if (r.Account.club_idx == 0) r.Account.club_status = ClubNone; return new JsonObject(); });
			Auth("Club/SetSupportCookieDisable", r =>
			{
				var ids = new HashSet<string>(r.Str("support_id").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
				r.Account.support_cookies.RemoveAll(x => ids.Contains(x.id.ToString()));
				return new JsonObject();
			});
			Auth("Club/joinClub", r => JoinClub(r.Account, ClubOf(r), false));
			Auth("club/acceptInvite", r =>
			{
				if (r.Account.club_invite_idx != r.ULong("club_idx")) throw new ApiError(Err.CLUB_INVITE_ERROR);
				return JoinClub(r.Account, ClubOf(r), true);
			});
			Auth("Club/leaveClub", LeaveClub);
			Auth("Club/kickClub", KickClub);
			Auth("club/getManageClub", r =>
			{
				var c = MyClub(r);
				return new JsonObject
				{
					["club"] = new JsonObject
					{
						["club_idx"] = c.club_idx, ["join_condition"] = c.join_condition, ["mark"] = c.mark, ["region"] = c.region,
						["club_name"] = c.name, ["explanation"] = c.explanation, ["secret"] = c.secret,
					},
				};
			});
			Auth("club/setManageClub", SetManageClub);
			Auth("club/setInvite", SetInvite);
			Auth("club/getRefreshClubInvite", r =>
			{
				var o = new JsonObject();
				var invite = InviteJson(r.Account);
				if (invite != null) o["ClubInvite"] = invite;
				return o;
			});
			Auth("club/rejectInvite", r => { r.Account.club_invite_idx = 0; r.Account.club_inviter_idx = 0; return new JsonObject(); });
			Auth("club/getOven", ClubOven);
			Auth("club/getHistory", r => new JsonObject { ["history"] = HistoryJson(MyClub(r)) });
			Auth("club/getClubOvenEventData", r => new JsonObject { ["club_oven_event_data"] = OvenEventJson(r.Account.club_idx != 0 ? m_Store.GetClub(r.Account.club_idx) : null, r.Account) });
			Auth("club/setDelegationClubOwner", Delegate);
		}

		static bool RegionMatch(Club c, string region)
		{
			return string.IsNullOrEmpty(region) || region == "WD" || string.Equals(c.region, region, StringComparison.OrdinalIgnoreCase);
		}

		Club ClubOf(Req r)
		{
			var c = m_Store.GetClub(r.ULong("club_idx"));
			if (c == null) throw new ApiError(Err.CLUB_NOT_EXIST);
			return c;
		}

		Club MyClub(Req r)
		{
			var c = r.Account.club_idx != 0 ? m_Store.GetClub(r.Account.club_idx) : null;
			if (c == null) throw new ApiError(Err.CLUB_NOT_EXIST);
			return c;
		}

		static void NeedMaster(Club c, Account a)
		{
			if (!c.members.TryGetValue(a.user_idx, out int auth) || auth != Master) throw new ApiError(Err.CLUB_AUTHORITY_ERROR);
		}

		/// <summary>The club record of an account (Login "club", join replies), or null without a club.</summary>
		JsonObject ClubRecordJson(Account a)
		{
			var c = a.club_idx != 0 ? m_Store.GetClub(a.club_idx) : null;
			if (c == null) return null;
			return new JsonObject
			{
				["club_idx"] = c.club_idx,
				["club_name"] = c.name,
				["mark"] = c.mark,
				["authority"] = a.club_authority,
				["status"] = a.club_status,
				["club_shard_id"] = c.shard_id,
				["ip"] = "127.0.0.1",
				["port"] = m_Server.ClubPort,
			};
		}

		JsonObject ClubList(IEnumerable<Club> clubs)
		{
			var arr = new JsonArray();
			foreach (var c in clubs.OrderByDescending(c => c.point).Take(20))
				arr.Add(new JsonObject { ["club_idx"] = c.club_idx, ["club_name"] = c.name, ["mark"] = c.mark, ["point"] = c.point, ["club_count"] = c.members.Count });
			return new JsonObject { ["club"] = arr };
		}

		JsonObject ClubInfoJson(Club c)
		{
			var users = new JsonArray();
			foreach (var kv in c.members)
			{
				var m = m_Store.Get(kv.Key);
				if (m == null) continue;
				users.Add(new JsonObject
				{
					["online"] = m.online ? 1 : 0, ["user_idx"] = m.user_idx, ["nick_name"] = m.nick_name, ["cookie_id"] = m.cookie_id,
					["authority"] = kv.Value, ["l_point"] = m.l_point, ["level"] = m.level, ["supply_count"] = m.supply_count,
					["shard_id"] = 1, ["login_type"] = m.login_type, ["season_medal"] = m.season_medal,
				});
			}
			return new JsonObject
			{
				["club"] = new JsonObject
				{
					["club_idx"] = c.club_idx, ["server_time"] = Date(DateTime.UtcNow), ["goal_count"] = c.goal_count,
					["club_count"] = c.members.Count, ["point"] = c.point, ["secret"] = c.secret, ["mark"] = c.mark,
					["club_name"] = c.name, ["explanation"] = c.explanation, ["support_count"] = 0, ["join_condition"] = c.join_condition,
					["region"] = c.region, ["identify_code"] = c.identify_code,
				},
				["user"] = users,
			};
		}

		JsonArray HistoryJson(Club c)
		{
			var arr = new JsonArray();
			foreach (var h in c.history.Skip(Math.Max(0, c.history.Count - 50)))
				arr.Add(new JsonObject
				{
					["history_idx"] = h.history_idx, ["user_idx"] = h.user_idx, ["user_nick_name"] = h.user_nick_name, ["user_shard_id"] = 1,
					["user_grade_id"] = c.members.TryGetValue(h.user_idx, out int grade) ? grade : 0, ["content_type"] = h.content_type, ["content"] = h.content,
					["cookie_id"] = h.cookie_id, ["cookie_support_max"] = h.support_max, ["cookie_support"] = h.support_count,
				});
			return arr;
		}

		/// <summary>The club oven's goal stages (club goals in the event): config club_oven_goal_point_1..3.</summary>
		int[] OvenGoals()
		{
			return new[] { ConfigInt("club_oven_goal_point_1", 5), ConfigInt("club_oven_goal_point_2", 10), ConfigInt("club_oven_goal_point_3", 20) };
		}

		/// <summary>Stages the club's goals reach, less those the account has opened: each reached stage opens the oven once.</summary>
		int OvenStagesOpen(Club c, Account a)
		{
			if (c == null) return 0;
			int reached = 0, total = 0;
			foreach (int g in OvenGoals())
			{
				total += g;
				if (c.goal_count < total) break;
				reached++;
			}
			return reached - (a.club_oven_club == c.club_idx ? a.club_oven_stage : 0);
		}

		/// <summary>club/getOven: an open stage of the club oven gives its goods (oven_type 8).</summary>
		JsonObject ClubOven(Req r)
		{
			var a = r.Account;
			var c = MyClub(r);
			if (OvenStagesOpen(c, a) <= 0) return new JsonObject();
			if (a.club_oven_club != c.club_idx) { a.club_oven_club = c.club_idx; a.club_oven_stage = 0; }
			a.club_oven_stage++;
			var row = m_Tables.OvenFor(OvenKind.Club, a.l_grade);
			var goods = RollOven(row, row == null ? a.l_grade : row.grade);
			Give(a, goods);
			return new JsonObject { ["oven_info"] = GoodsJson(goods), ["oven_id"] = row == null ? 0 : row.id };
		}

		JsonObject OvenEventJson(Club c, Account a)
		{
			DateTime now = DateTime.UtcNow;
			int[] goals = OvenGoals();
			return new JsonObject
			{
				["goal_count"] = c == null ? 0 : c.goal_count,
				["isOpenOven"] = OvenStagesOpen(c, a) > 0,
				["goal_point_1"] = goals[0], ["goal_point_2"] = goals[1], ["goal_point_3"] = goals[2],
				["begin_date"] = Date(now.Date),
				["end_date"] = Date(now.Date.AddDays(7)),
				["reward_end_date"] = Date(now.Date.AddDays(8)),
				["max_goal_point"] = goals.Length,
				["server_time"] = Date(now),
				["oven_event_state"] = 1,
			};
		}

		/// <summary>What ClubPanel reads: club_panel, history, club_oven_event.</summary>
		JsonObject LobbyJson(Club c, Account a)
		{
			return new JsonObject
			{
				["club_panel"] = new JsonObject
				{
					["server_time"] = Date(DateTime.UtcNow), ["club_idx"] = c.club_idx, ["point"] = c.point, ["goal_count"] = c.goal_count,
					["remain_request_time"] = 0, ["mark"] = c.mark, ["club_name"] = c.name,
				},
				["history"] = HistoryJson(c),
				["club_oven_event"] = OvenEventJson(c, a),
			};
		}

		JsonObject CreateClub(Req r)
		{
			var a = r.Account;
			if (a.club_idx != 0) throw new ApiError(Err.ALREADY_JOIN_CLUB);
			string name = r.Str("name").Trim();
			string explanation = r.Str("explanation");
			if (name.Length == 0) throw new ApiError(Err.STRING_VALUE_IS_NULL);
			if (name.Length > 12) throw new ApiError(Err.CLUB_NAME_IS_TOO_LONG);
			if (explanation.Length > 100) throw new ApiError(Err.CLUB_EXPLANATION_IS_TOO_LONG);
			if (m_Store.Clubs.Values.Any(c => string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase))) throw new ApiError(Err.EXIST_CLUB_NAME);
			bool gold = r.Int("isgold", 1) != 0;
			Pay(a, gold ? Cost.GOLD : Cost.JEWEL, gold ? ClubCreateGold : ClubCreateJewel);
			var club = m_Store.CreateClub(a, name);
			club.explanation = explanation;
			club.mark = r.Int("mark");
			club.region = r.Str("region");
			club.join_condition = r.Int("condition");
			club.secret = r.Int("secret");
			a.club_idx = club.club_idx;
			a.club_authority = Master;
			a.club_status = ClubNormal;
			a.club_invite_idx = 0;
			m_Store.AddHistory(club, a, (int)ClubChat.sign, a.nick_name);
			var o = LobbyJson(club, a);
			o["club"] = ClubRecordJson(a);
			o["price"] = gold ? a.gold : a.jewel;
			return o;
		}

		void RemoveMember(Club c, Account m, int status)
		{
			c.members.Remove(m.user_idx);
			m.club_idx = 0;
			m.club_authority = 0;
			m.club_status = status;
		}

		JsonObject BreakUpClub(Req r)
		{
			var c = ClubOf(r);
			NeedMaster(c, r.Account);
			foreach (var idx in c.members.Keys.ToList())
			{
				var m = m_Store.Get(idx);
				if (m != null) RemoveMember(c, m, ClubNone);
			}
			m_Store.Clubs.Remove(c.club_idx);
			return new JsonObject();
		}

		JsonObject JoinClub(Account a, Club c, bool invited)
		{
			if (a.club_idx != 0) throw new ApiError(Err.ALREADY_JOIN_CLUB);
			int max = ConfigInt("club_max_count", 30);
			if (c.members.Count >= max) throw new ApiError(Err.CLUB_COUNT_FULL);
			if (!invited && c.secret != 0) throw new ApiError(Err.CLUB_INVITE_ERROR);
			if (!invited && a.l_point < c.join_condition) throw new ApiError(Err.CLUB_POINT_FAIL);
			c.members[a.user_idx] = 0;
			a.club_idx = c.club_idx;
			a.club_authority = 0;
			a.club_status = ClubNormal;
			a.club_invite_idx = 0;
			a.club_inviter_idx = 0;
			return new JsonObject { ["club"] = ClubRecordJson(a), ["club_panel"] = LobbyJson(c, a) };
		}

		JsonObject LeaveClub(Req r)
		{
			var a = r.Account;
			var c = MyClub(r);
			bool wasMaster = c.members.TryGetValue(a.user_idx, out int auth) && auth == Master;
			RemoveMember(c, a, ClubNone);
			if (c.members.Count == 0) m_Store.Clubs.Remove(c.club_idx);
			else if (wasMaster)
			{
				ulong heir = c.members.OrderByDescending(kv => kv.Value).First().Key;
				c.members[heir] = Master;
				var h = m_Store.Get(heir);
				if (h != null) h.club_authority = Master;
			}
			return new JsonObject { ["nickName"] = a.nick_name };
		}

		JsonObject KickClub(Req r)
		{
			var a = r.Account;
			var c = MyClub(r);
			ulong other_idx = r.ULong("other_idx");
			int mine = c.members.TryGetValue(a.user_idx, out int x) ? x : 0;
			if (!c.members.TryGetValue(other_idx, out int theirs) || other_idx == a.user_idx) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			if (mine <= theirs || mine == 0) throw new ApiError(Err.CLUB_AUTHORITY_ERROR);
			var other = m_Store.Get(other_idx);
			string nick = other == null ? "" : other.nick_name;
			if (other != null) RemoveMember(c, other, ClubKick);
			else c.members.Remove(other_idx);
			return new JsonObject { ["nickName"] = nick, ["user_idx"] = other_idx, ["other_idx"] = other_idx };
		}

		JsonObject SetAuthority(Req r)
		{
			var c = MyClub(r);
			NeedMaster(c, r.Account);
			ulong other_idx = r.ULong("other_idx");
			int authority = r.Int("authority");
			if (!c.members.ContainsKey(other_idx) || authority >= Master || authority < 0) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			c.members[other_idx] = authority;
			var other = m_Store.Get(other_idx);
			if (other != null) other.club_authority = authority;
			return new JsonObject
			{
				["club"] = new JsonObject { ["user_idx"] = other_idx, ["authority"] = authority },
				["nickName"] = other == null ? r.Str("other_nickName") : other.nick_name,
			};
		}

		JsonObject SetManageClub(Req r)
		{
			var c = MyClub(r);
			NeedMaster(c, r.Account);
			string explanation = r.Str("explanation");
			if (explanation.Length > 100) throw new ApiError(Err.CLUB_EXPLANATION_IS_TOO_LONG);
			c.secret = r.Int("secret");
			c.mark = r.Int("mark", c.mark);
			c.join_condition = r.Int("join_condition");
			c.explanation = explanation;
			return new JsonObject();
		}

		JsonObject SetInvite(Req r)
		{
			var a = r.Account;
			var c = MyClub(r);
			var other = m_Store.Get(r.ULong("other_idx"));
			if (other == null) throw new ApiError(Err.NOT_FIND_FRIEND);
			if (other.club_idx != 0) throw new ApiError(Err.ALREADY_JOIN_CLUB);
			other.club_invite_idx = c.club_idx;
			other.club_inviter_idx = a.user_idx;
			return new JsonObject { ["nickname"] = other.nick_name, ["other_idx"] = other.user_idx };
		}

		/// <summary>user_support_cookie: the cookies club members sent for this account's requests, not yet shown.</summary>
		static JsonArray SupportCookiesJson(Account a)
		{
			var arr = new JsonArray();
			foreach (var x in a.support_cookies)
				arr.Add(new JsonObject { ["id"] = x.id, ["cookie_id"] = x.cookie_id, ["count"] = x.count, ["history_idx"] = x.history_idx, ["sender_nick_name"] = x.sender_nick_name });
			return arr;
		}

		/// <summary>A pending club invitation (InviteClubInfo), or null.</summary>
		JsonObject InviteJson(Account a)
		{
			if (a.club_invite_idx == 0) return null;
			var c = m_Store.GetClub(a.club_invite_idx);
			if (c == null) { a.club_invite_idx = 0; return null; }
			var inviter = m_Store.Get(a.club_inviter_idx);
			return new JsonObject
			{
				["club_idx"] = c.club_idx, ["name"] = c.name, ["mark"] = c.mark, ["count"] = c.members.Count, ["point"] = c.point,
				["inviter_name"] = inviter == null ? "" : inviter.nick_name,
				["inviter_authority"] = inviter != null && c.members.TryGetValue(inviter.user_idx, out int au) ? au : 0,
				["inviter_profile_id"] = inviter == null ? 0 : inviter.cookie_id,
				["inviter_medal"] = inviter == null ? 0u : inviter.season_medal,
			};
		}

		JsonObject Delegate(Req r)
		{
			var a = r.Account;
			var c = MyClub(r);
			NeedMaster(c, a);
			ulong other_idx = r.ULong("other_idx");
			if (!c.members.ContainsKey(other_idx) || other_idx == a.user_idx) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			c.members[other_idx] = Master;
			c.members[a.user_idx] = Manager;
			a.club_authority = Manager;
			var other = m_Store.Get(other_idx);
			if (other != null) other.club_authority = Master;
			return new JsonObject { ["owner"] = other == null ? r.Str("other_nick_name") : other.nick_name };
		}
	}
}
