// Stand-in for the game's web API: login chain, static data, tutorial, relogin, settings and profile.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class WebApi
	{
		void RegisterLogin()
		{
			Open("Login/checkVersion", CheckVersion);
			Open("Login/getStoreURL", r => new JsonObject { ["store_url"] = m_Store.StoreUrl });
			Open("Login", Login);
			Open("Login/setNickName", SetNickName);
			Auth("Login/CheckUserData", CheckUserData);
			Auth("Login/getBundleInfo", r => new JsonObject { ["bundleinfo"] = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = EventBundle, ["version"] = 1 },
				new JsonObject { ["id"] = 2, ["name"] = BgmBundle, ["version"] = 1 },
				new JsonObject { ["id"] = 3, ["name"] = SpineBundle, ["version"] = 1 },
				new JsonObject { ["id"] = 4, ["name"] = FxBundle, ["version"] = 1 }) });
			Auth("Login/getStaticData", r => (JsonObject)m_Tables.Root.DeepClone());
			Auth("Login/success_tutorial", SuccessTutorial);
			Auth("login/get_relogin_data", r => new JsonObject
			{
				["gold_count"] = r.Account.gold,
				["jewel_count"] = r.Account.jewel,
				["l_point"] = r.Account.l_point,
				["l_grade"] = r.Account.l_grade,
				["oven_info"] = OvensJson(r.Account),
			});
			Auth("PlayLog/game", r => new JsonObject());
			Auth("Setting/get", r => new JsonObject
			{
				// the handler reads the FIRST member of the root
				["setting"] = new JsonObject { ["country_code"] = r.Account.country_code, ["language_code"] = r.Account.language_code },
			});
			Auth("Setting/set", r =>
			{
				r.Account.country_code = r.Str("country_code", r.Account.country_code);
				r.Account.language_code = r.Str("language_code", r.Account.language_code);
				return new JsonObject { ["event"] = EventListJson(r.Account) };
			});
			Auth("Profile/set", r =>
			{
				ushort id = (ushort)r.Int("cookie_id");
				if (!r.Account.cookies.ContainsKey(id)) throw new ApiError(Err.COOKIE_COUNT_ERROR);
				r.Account.cookie_id = id;
				return new JsonObject();
			});
			Auth("Profile/get", ProfileGet);
		}

		static bool VersionBelow(string version, string min)
		{
			var a = StaticTables.Csv(version, '.');
			var b = StaticTables.Csv(min, '.');
			for (int i = 0; i < Math.Max(a.Count, b.Count); i++)
			{
				int x = i < a.Count ? a[i] : 0, y = i < b.Count ? b[i] : 0;
				if (x != y) return x < y;
			}
			return false;
		}

		JsonObject CheckVersion(Req r)
		{
			if (VersionBelow(r.Str("version"), m_Store.MinVersion)) throw new ApiError(Err.VERSION_ERROR);
			return new JsonObject
			{
				["url"] = string.Format("http://{0}/{{0}}", r.Host),
				["bundle_url"] = string.Format("http://{0}/AssetBundles/{{0}}", r.Host),
			};
		}

		JsonObject Login(Req r)
		{
			if (VersionBelow(r.Str("version"), m_Store.MinVersion)) throw new ApiError(Err.VERSION_ERROR);
			string pub_id = r.Str("pub_id");
			if (string.IsNullOrEmpty(pub_id)) throw new ApiError(Err.PARAMS_ERROR);
			int login_type = r.Int("login_type");
			var a = m_Store.FindByPubId(pub_id, login_type) ?? m_Store.Create(pub_id, login_type);
			SetLocale(a, r);
			if (string.IsNullOrEmpty(a.nick_name))
				return new JsonObject { ["exist_account"] = false };
			return LoginData(a, r);
		}

		void SetLocale(Account a, Req r)
		{
			if (r.Form.ContainsKey("language_code") && r.Str("language_code").Length > 0) a.language_code = r.Str("language_code");
			if (r.Form.ContainsKey("country_code") && r.Str("country_code").Length > 0) a.country_code = r.Str("country_code");
		}

		/// <summary>Length rule of the client's nickname popup: 2..14 characters, wide scripts count 2.</summary>
		static int NickWeight(string nick)
		{
			int n = 0;
			foreach (char ch in nick)
			{
				bool wide = (ch >= 0xAC00 && ch <= 0xD7A3) || (ch >= 0x3400 && ch <= 0x4DBF) || (ch >= 0x4E00 && ch <= 0x9FBF)
					|| (ch >= 0xF900 && ch <= 0xFAFF) || (ch >= 0x2E80 && ch <= 0x2EFF) || (ch >= 0x3040 && ch <= 0x30FF) || (ch >= 0x31F0 && ch <= 0x31FF);
				n += wide ? 2 : 1;
			}
			return n;
		}

		JsonObject SetNickName(Req r)
		{
			string pub_id = r.Str("pub_id");
			int login_type = r.Int("login_type");
			var a = m_Store.FindByPubId(pub_id, login_type);
			if (a == null) throw new ApiError(Err.GET_USER_ERROR);
			string nick = r.Str("nick_name").Trim();
			if (nick.Length < 2) throw new ApiError(Err.STRING_VALUE_IS_NULL);
			if (nick.Length > 14 || NickWeight(nick) > 14) throw new ApiError(Err.STRING_VALUE_IS_TOO_LONG);
			var other = m_Store.FindByNick(nick);
			if (other != null && other != a) throw new ApiError(Err.ALREADY_NICK_NAME);
			a.nick_name = nick;
			SetLocale(a, r);
			return LoginData(a, r);
		}

		/// <summary>The Login reply of an account with a nickname: a fresh access token, the TCP servers and the user block.</summary>
		JsonObject LoginData(Account a, Req r)
		{
			a.access_token = Guid.NewGuid().ToString("N");
			a.security_key = Guid.NewGuid().ToString("N").Substring(0, 16);
			a.prev_last_login = a.login_count > 0 ? a.last_login : (DateTime?)null;
			a.login_count++;
			a.last_login = DateTime.UtcNow;
			bool attended = a.last_attend.HasValue && a.last_attend.Value.Date == DateTime.UtcNow.Date;

			var o = new JsonObject
			{
				["nick_name"] = a.nick_name,
				["exist_account"] = true,
				["access_token"] = a.access_token,
				["security_key"] = a.security_key,
				["tcp_sever_info"] = new JsonObject { ["ip"] = "127.0.0.1", ["port"] = m_Server.WorldPort },
				["prev_room_id"] = string.IsNullOrEmpty(a.prev_room_id) ? "0" : a.prev_room_id,
				["user_idx"] = a.user_idx,
				["level"] = a.level,
				["l_grade"] = a.l_grade,
				["identify_code"] = a.identify_code,
				["cookie_id"] = a.cookie_id,
				["exp"] = a.exp,
				["gold_count"] = a.gold,
				["jewel_count"] = a.jewel,
				["l_point"] = a.l_point,
				["max_l_point"] = a.max_l_point,
				["current_deck"] = a.current_deck,
				["win_count"] = a.win_count,
				["lose_count"] = a.lose_count,
				["total_count"] = a.total_count,
				["total_goal_count"] = a.total_goal_count,
				["destruction_count"] = a.destruction_count,
				["isTutorial"] = a.tutorial_done ? 1 : 0,
				["facebook_idx"] = a.facebook_idx,
				["season_medal"] = a.season_medal,
				["server_time"] = Date(DateTime.UtcNow),
				["prev_last_login_date"] = a.prev_last_login.HasValue ? Date(a.prev_last_login.Value) : "null",
				["daily_gold_count"] = a.daily_gold_count,
				["update_gold_date"] = Date(DateTime.UtcNow.Date),
				["language_code"] = a.language_code,
				["country_code"] = a.country_code,
				["is_attended"] = attended ? 1 : 0,
				["attend_type"] = 1,
				["attend_count"] = a.attend_count,
				["attend_recv_date"] = Date(a.last_attend ?? DateTime.UtcNow.Date.AddDays(-1)),
				["user_cookie"] = CookiesJson(a),
				["user_deck"] = DecksJson(a),
				["user_support_cookie"] = SupportCookiesJson(a),
				["user_formation"] = new JsonArray(a.formations.Select(f => (JsonNode)new JsonObject { ["formation_id"] = f }).ToArray()),
				["user_oven"] = OvensJson(a),
				["club_status"] = a.club_status,
			};
			var club = ClubRecordJson(a);
			if (club != null) o["club"] = club;
			if (a.notify_rank != 0)
			{
				o["notify_season_medal"] = new JsonObject { ["rank"] = a.notify_rank, ["medal_id"] = a.season_medal };
				a.notify_rank = 0;
			}
			return o;
		}

		static JsonArray CookiesJson(Account a)
		{
			var arr = new JsonArray();
			foreach (var c in a.cookies.Values.OrderBy(c => c.id))
				arr.Add(new JsonObject { ["c_id"] = c.id, ["level"] = c.level, ["count"] = c.count });
			return arr;
		}

		static JsonArray DecksJson(Account a)
		{
			var arr = new JsonArray();
			foreach (var d in a.decks)
				arr.Add(new JsonObject { ["deck_num"] = d.deck_num, ["formation_num"] = d.formation_num, ["c_ids"] = d.CIds });
			return arr;
		}

		JsonObject CheckUserData(Req r)
		{
			var other = m_Store.FindByPubId(r.Str("pub_id"), 1);
			var a = r.Account;
			if (other == null || other == a)
			{
				// no other account for that id: this account is bound to it
				a.facebook_idx = r.Str("pub_id");
				return new JsonObject { ["isRestart"] = 0 };
			}
			return new JsonObject
			{
				["isRestart"] = 1,
				["level"] = other.level,
				["nick_name"] = other.nick_name,
				["pub_id"] = other.pub_id,
				["token"] = r.Str("token"),
				["language_code"] = other.language_code,
				["country_code"] = other.country_code,
			};
		}

		JsonObject SuccessTutorial(Req r)
		{
			var a = r.Account;
			if (a.tutorial_done) throw new ApiError(Err.ALREADY_COMPLETED_TUTORIAL);
			a.tutorial_done = true;
			// the tutorial's box (the client shows it as oven 1): its goods go straight into the account
			var reward = RollOven(m_Tables.Ovens.TryGetValue(1, out var box) ? box : m_Tables.OvenFor(OvenKind.Normal, a.l_grade), a.l_grade);
			if (r.Int("isSkip") == 0) reward.Insert(0, new Goods(Cost.GOLD, 0, 300));
			Give(a, reward);
			return new JsonObject
			{
				["reward"] = GoodsJson(reward),
				["formation"] = DecksJson(a),
				["mission_list"] = MissionsJson(a),
			};
		}

		JsonObject ProfileGet(Req r)
		{
			var other = m_Store.Get(r.ULong("other_idx"));
			if (other == null) return new JsonObject { ["result"] = "null" };
			var club = other.club_idx != 0 ? m_Store.GetClub(other.club_idx) : null;
			var cookies = new JsonArray();
			foreach (var c in other.cookies.Values.OrderBy(c => c.id))
				cookies.Add(new JsonObject { ["c_id"] = c.id, ["level"] = c.level, ["count"] = c.count, ["use_count"] = c.use_count });
			return new JsonObject
			{
				["result"] = new JsonObject
				{
					["user_info"] = new JsonObject
					{
						["user_idx"] = other.user_idx,
						["nick_name"] = other.nick_name,
						["level"] = other.level,
						["identify_code"] = other.identify_code,
						["l_point"] = other.l_point,
						["max_l_point"] = other.max_l_point,
						["l_grade"] = other.l_grade,
						["cookie_id"] = other.cookie_id,
						["total_count"] = other.total_count,
						["win_count"] = other.win_count,
						["lose_count"] = other.lose_count,
						["total_goal_count"] = other.total_goal_count,
						["destruction_count"] = other.destruction_count,
						["season_medal"] = other.season_medal,
						["club_name"] = club == null ? "" : club.name,
						["mark"] = club == null ? 0 : club.mark,
						["country_code"] = other.country_code,
					},
					["cookies_info"] = cookies,
				},
			};
		}
	}
}
