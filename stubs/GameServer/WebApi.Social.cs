// Stand-in for the game's web API: rankings, achievements (missions) and friends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class WebApi
	{
		void RegisterSocial()
		{
			Auth("Ranking/getTopRanks", TopRanks);
			Auth("Ranking/getFriendRanks", FriendRanks);
			Auth("Ranking/getPrevRankList", PrevRanks);
			Auth("Ranking/getSeasonRankReward", r => new JsonObject { ["reward"] = new JsonObject() });
			Auth("Ranking/updateFriendRank", r => new JsonObject());

			Auth("Mission", r => new JsonObject { ["mission_list"] = MissionsJson(r.Account) });
			Auth("Mission/check", r => new JsonObject { ["mission_list"] = MissionsJson(r.Account) });
			Auth("Mission/set", MissionSet);
			Auth("Mission/request_reward", MissionReward);

			Auth("Friend/get", FriendGet);
			Auth("Friend", FriendRandom);
			Auth("Friend/search_nick", r => Positional(new[] { m_Store.FindByNick(r.Str("nick_name").Trim()) ?? throw new ApiError(Err.NOT_FIND_FRIEND) }, r.Account));
			Auth("Friend/search_code", r => Positional(new[] { m_Store.FindByCode(r.Str("identify_code").Trim()) ?? throw new ApiError(Err.NOT_FIND_FRIEND) }, r.Account));
			Auth("Friend/get_request_list", r => Positional(r.Account.friend_requests_sent.Select(m_Store.Get).Where(x => x != null), r.Account));
			Auth("Friend/get_receive_list", r => new JsonObject
			{
				["friend"] = FriendArray(r.Account.friend_requests_received.Select(m_Store.Get).Where(x => x != null), r.Account),
				["count"] = r.Account.friend_requests_received.Count,
			});
			Auth("Friend/request", FriendRequest);
			Auth("Friend/accept", r => { FriendAccept(r.Account, r.ULong("friend_idx")); return new JsonObject { ["mission_list"] = MissionsJson(r.Account) }; });
			Auth("Friend/accept_all", r =>
			{
				foreach (var idx in r.Account.friend_requests_received.ToList()) FriendAccept(r.Account, idx);
				return new JsonObject { ["mission_list"] = MissionsJson(r.Account) };
			});
			Auth("Friend/delete", r => { FriendDelete(r.Account, r.ULong("friend_idx")); return new JsonObject(); });
			Auth("Friend/delete_all", FriendDeleteAll);
			Auth("Friend/update_facebook_id", r => { r.Account.facebook_idx = r.Str("facebook_idx"); return new JsonObject(); });
			Auth("Friend/add_facebook_friend", r => new JsonObject());
		}

		// ---- rankings ----

		/// <summary>The last finished season's ranking (EndSeason), rows as RankJson gave them; empty before any season ends.</summary>
		List<JsonObject> m_PrevRanks = new List<JsonObject>();

		List<Account> Ranked()
		{
			return m_Store.All.Where(x => x.nick_name.Length > 0).OrderByDescending(x => x.l_point).ThenBy(x => x.user_idx).ToList();
		}

		JsonObject RankJson(Account x, int rank)
		{
			return new JsonObject
			{
				["rank"] = rank,
				["user_idx"] = x.user_idx,
				["nick_name"] = x.nick_name,
				["level"] = x.level,
				["l_point"] = x.l_point,
				["identify_code"] = x.identify_code,
				["cookie_id"] = x.cookie_id,
				["profile_cookie_id"] = x.cookie_id,
				["medal_id"] = x.season_medal,
				["updown"] = 2,   // RankUID.NONE: the stand-in works out no move between rankings
				["pre_rank"] = rank,
				["pre_point"] = x.l_point,
				["win_count"] = x.win_count,
				["lose_count"] = x.lose_count,
				["game_count"] = x.total_count,
			};
		}

		JsonObject TopRanks(Req r)
		{
			var all = Ranked();
			var rank = new JsonObject();   // keyed "1", "2", ... by rank
			for (int i = 0; i < all.Count && i < 100; i++) rank[(i + 1).ToString()] = RankJson(all[i], i + 1);
			int mine = all.IndexOf(r.Account) + 1;
			var prev = new JsonArray(m_PrevRanks.Take(3).Select(x => (JsonNode)new JsonObject { ["nick_name"] = x["nick_name"].DeepClone(), ["l_point"] = x["l_point"].DeepClone() }).ToArray());
			return new JsonObject
			{
				["rank"] = rank,
				["my_rank"] = RankJson(r.Account, mine),
				["my_updown"] = 2,
				["prev_rank"] = prev,
				["server_time"] = Date(DateTime.UtcNow),
			};
		}

		/// <summary>Last season's rows in rank order, and the player's own row (no rank when the player was not ranked).</summary>
		JsonObject PrevRanks(Req r)
		{
			JsonObject mine = m_PrevRanks.FirstOrDefault(x => (ulong)x["user_idx"] == r.Account.user_idx);
			return new JsonObject
			{
				["prevRank"] = new JsonArray(m_PrevRanks.Take(100).Select(x => x.DeepClone()).ToArray()),
				["my_prevRank"] = mine != null ? mine.DeepClone() : new JsonObject(),
			};
		}

		/// <summary>Positional members "0", "1", ... (the handler skips the last member: retcode).</summary>
		JsonObject FriendRanks(Req r)
		{
			var a = r.Account;
			var list = a.friends.Select(m_Store.Get).Where(x => x != null).Append(a).OrderByDescending(x => x.l_point).Take(50).ToList();
			var o = new JsonObject();
			for (int i = 0; i < list.Count; i++) o[i.ToString()] = RankJson(list[i], i + 1);
			o["retcode"] = 1;
			return o;
		}

		// ---- asset bundles: events (the client reads its season table from it) and the music it loads from bundles ----

		const string EventBundle = "asset_td_event", BgmBundle = "asset_sd_b_bgm";

		/// <summary>A bundle file in the engine stand-in's form: a JSON object of asset paths to their text (a sound is an empty
		/// placeholder). Unknown bundles are empty.</summary>
		string BundleFile(string name)
		{
			var bundle = new JsonObject();
			if (name == EventBundle)
				bundle["assets/textdata/event.txt"] = WithAttend(new JsonObject { ["season"] = SeasonJson() }).ToJsonString();
			if (name == BgmBundle)
				bundle["assets/sound/bgm_oven.clip"] = "";
			if (name == BgmBundle)
				foreach (string bgm in new[] { "bgm_game_win", "bgm_game_lose", "bgm_game_draw", "bgm_extra_time", "bgm_ingame_st00", "bgm_ingame_st01",
					"bgm_ingame_st02", "bgm_ingame_st03", "bgm_ingame_st04", "bgm_ingame_st05" })
					bundle["assets/sound/" + bgm + ".clip"] = "";
			if (name == SpineBundle)
				foreach (string spine in MatchSpines())
					bundle["assets/spine/" + spine + ".prefab"] = SpinePrefab;
			if (name == FxBundle)
				foreach (string fx in new[] { "cha_fx_shoot", "cha_fx_shoot_cancel", "cha_crash_spine_small", "cha_crash_spine_normal", "cha_crash_spine_large", "fx_firecracker" })
					bundle["assets/fx/" + fx + ".prefab"] = EffectPrefab("EffectBehaviour", "start", false);
			if (name == FxBundle)
			{
				bundle["assets/fx/sp_idle_blue.prefab"] = EffectPrefab("EffectBehaviour", "idle", true);
				bundle["assets/fx/sp_idle_red.prefab"] = EffectPrefab("EffectBehaviour", "idle", true);
				foreach (string fx in new[] { "fx_sp_up_text", "fx_hp_down_text", "fx_hp_up_text" })
					bundle["assets/fx/" + fx + ".prefab"] = EffectPrefab("HpEffect", "start", false);
			}
			return bundle.ToJsonString();
		}

		// ---- the match's Spine skeletons and effects, as prefab descriptions: each Spine animation lasts the default
		// length (1 s), an effect's "start" 0.5 s ----

		const string SpineBundle = "asset_sp_match", FxBundle = "asset_fx_match";
		const string SpinePrefab = "{ \"components\": [\"SkeletonAnimation\", \"SkeletonDataAsset\"], \"values\": { \"SkeletonAnimation.skeletonDataAsset\": \".\" } }";

		/// <summary>A pooled effect (EffectManager): its Spine object plays `animation` once (then the effect hides) or loops.</summary>
		static string EffectPrefab(string component, string animation, bool loop)
		{
			return new JsonObject
			{
				["components"] = new JsonArray(component, "SkeletonAnimation", "SkeletonDataAsset"),
				["values"] = new JsonObject
				{
					[component + ".m_EffectAnimation"] = ".",
					[component + ".m_Animation_Name"] = animation,
					[component + ".m_isLoop"] = loop,
					["SkeletonAnimation.skeletonDataAsset"] = ".",
					["SkeletonDataAsset.animations"] = new JsonArray(new JsonObject { ["name"] = "start", ["length"] = 0.5 }, new JsonObject { ["name"] = "idle", ["length"] = 1.0 }),
				},
			}.ToJsonString();
		}

		/// <summary>The cookies' skeletons (char_Name), the goal screen, and the tutorial's success screen and cookie.</summary>
		System.Collections.Generic.IEnumerable<string> MatchSpines()
		{
			var names = new System.Collections.Generic.SortedSet<string> { "screen_goal", "success", "cha_shootori" };
			foreach (JsonNode c in m_Tables.Root["cookieinfo"].AsArray())
				names.Add((string)c["char_Name"]);
			return names;
		}

		/// <summary>The weekly season: it ends next Monday 00:00 UTC; rewards by rank range "min_max" (reward_type 1 gold, 2 jewels, 7 ovens of goods_id's type, 14 medal).</summary>
		static JsonObject SeasonJson()
		{
			DateTime today = DateTime.UtcNow.Date;
			int days = ((int)DayOfWeek.Monday - (int)today.DayOfWeek + 7) % 7;
			DateTime end = today.AddDays(days == 0 ? 7 : days);
			JsonArray Reward(int gold, int jewel, int ovens, int medal)
			{
				var list = new JsonArray
				{
					new JsonObject { ["reward_type"] = 1, ["goods_id"] = 0, ["value"] = gold },
					new JsonObject { ["reward_type"] = 2, ["goods_id"] = 0, ["value"] = jewel },
					new JsonObject { ["reward_type"] = 7, ["goods_id"] = 4, ["value"] = ovens },
				};
				if (medal != 0) list.Add(new JsonObject { ["reward_type"] = 14, ["goods_id"] = medal, ["value"] = 1 });
				return list;
			}
			return new JsonObject
			{
				["date"] = new JsonObject { ["start_date"] = Date(end.AddDays(-7)), ["end_date"] = Date(end) },
				["reward"] = new JsonObject
				{
					["1_1"] = Reward(5000, 500, 3, 1),
					["2_3"] = Reward(3000, 300, 2, 2),
					["4_10"] = Reward(2000, 200, 1, 3),
					["11_100"] = Reward(1000, 100, 1, 0),
				},
			};
		}

		// ---- missions ----

		JsonObject MissionSet(Req r)
		{
			var a = r.Account;
			int id = r.Int("mission_id");
			if (!a.missions.TryGetValue(id, out var m) || !m_Tables.Missions.TryGetValue(id, out var info)) throw new ApiError(Err.INVALID_MISSION_ID);
			m.mission_result = Math.Max(m.mission_result, r.Int("mission_result"));
			if (m.status == 0 && m.mission_result >= StaticTables.I(info, "goal_count")) m.status = 1;
			return new JsonObject { ["mission_list"] = MissionsJson(a) };
		}

		/// <summary>Counts progress on the missions of a category (used by the server's own actions).</summary>
		void MissionProgress(Account a, int category, int amount)
		{
			foreach (var m in a.missions.Values)
			{
				if (!m_Tables.Missions.TryGetValue(m.mission_id, out var info) || StaticTables.I(info, "category") != category || m.status != 0) continue;
				m.mission_result += amount;
				if (m.mission_result >= StaticTables.I(info, "goal_count")) m.status = 1;
			}
		}

		JsonObject MissionReward(Req r)
		{
			var a = r.Account;
			int id = r.Int("mission_id");
			if (!a.missions.TryGetValue(id, out var m) || m.status != 1 || !m_Tables.Missions.TryGetValue(id, out var info))
				throw new ApiError(Err.INVALID_MISSION_ID);
			m.status = 2;
			a.jewel += StaticTables.I(info, "jewel_reward");
			int next = StaticTables.I(info, "next_step");
			if (next != 0 && !a.missions.ContainsKey(next)) a.missions[next] = new AccountMission { mission_id = next };
			var (levelReward, newFormations) = GiveExp(a, StaticTables.I(info, "level_reward"));
			var o = new JsonObject
			{
				["mission_id"] = id,
				["user_level"] = a.level,
				["user_exp"] = a.exp,
				["is_level_up"] = levelReward != null,
			};
			if (levelReward != null) o["level_reward"] = GoodsJson(levelReward);
			o["new_formation"] = Ints(newFormations);
			o["remain_jewel"] = a.jewel;
			o["mission_list"] = MissionsJson(a);
			return o;
		}

		// ---- friends ----

		JsonObject FriendJson(Account x, Account viewer)
		{
			var club = x.club_idx != 0 ? m_Store.GetClub(x.club_idx) : null;
			// friend_type 1 is a friend the client offers no Delete for (FriendItem); every friend made here is an ordinary one
			int type = 0;
			return new JsonObject
			{
				["user_idx"] = x.user_idx,
				["shard_id"] = 1,
				["level"] = x.level,
				["l_point"] = x.l_point,
				["nick_name"] = x.nick_name,
				["identify_code"] = x.identify_code,
				["status"] = x.online ? 1 : 0,
				["cookie_id"] = x.cookie_id,
				["season_medal"] = x.season_medal,
				["friend_type"] = type,
				["facebook_idx"] = x.facebook_idx,
				["club_name"] = club == null ? "" : club.name,
				["mark"] = club == null ? 0 : club.mark,
			};
		}

		JsonArray FriendArray(IEnumerable<Account> list, Account viewer)
		{
			var arr = new JsonArray();
			foreach (var x in list) arr.Add(FriendJson(x, viewer));
			return arr;
		}

		/// <summary>Positional members "0", "1", ... then retcode last (the handlers skip the last member).</summary>
		JsonObject Positional(IEnumerable<Account> list, Account viewer)
		{
			var o = new JsonObject();
			int i = 0;
			foreach (var x in list) o[(i++).ToString()] = FriendJson(x, viewer);
			o["retcode"] = 1;
			return o;
		}

		JsonObject FriendGet(Req r)
		{
			var a = r.Account;
			return new JsonObject
			{
				["friend"] = FriendArray(a.friends.Select(m_Store.Get).Where(x => x != null), a),
				["count"] = a.friend_requests_received.Count,
			};
		}

		JsonObject FriendRandom(Req r)
		{
			var a = r.Account;
			var pool = m_Store.All.Where(x => x != a && x.nick_name.Length > 0 && !a.friends.Contains(x.user_idx)
				&& !a.friend_requests_sent.Contains(x.user_idx) && !a.friend_requests_received.Contains(x.user_idx)).ToList();
			var pick = new List<Account>();
			while (pool.Count > 0 && pick.Count < 5)
			{
				int i = m_Store.RandomInt(0, pool.Count - 1);
				pick.Add(pool[i]);
				pool.RemoveAt(i);
			}
			return Positional(pick, a);
		}

		JsonObject FriendRequest(Req r)
		{
			var a = r.Account;
			var other = m_Store.Get(r.ULong("friend_idx")) ?? m_Store.FindByCode(r.Str("identify_code"));
			if (other == null || other == a || other.nick_name.Length == 0) throw new ApiError(Err.NOT_FIND_FRIEND);
			if (a.friends.Contains(other.user_idx)) throw new ApiError(Err.ALREADY_FRIEND);
			if (a.friend_requests_sent.Contains(other.user_idx)) throw new ApiError(Err.ALREADY_REQUEST_FRIEND);
			if (a.friend_requests_received.Contains(other.user_idx)) throw new ApiError(Err.ALREADY_RECEIVE_FRIEND);
			a.friend_requests_sent.Add(other.user_idx);
			other.friend_requests_received.Add(a.user_idx);
			return new JsonObject { ["friend_idx"] = other.user_idx, ["nick_name"] = other.nick_name };
		}

		void FriendAccept(Account a, ulong idx)
		{
			var other = m_Store.Get(idx);
			if (other == null || !a.friend_requests_received.Contains(idx)) throw new ApiError(Err.NOT_FIND_FRIEND);
			a.friend_requests_received.Remove(idx);
			other.friend_requests_sent.Remove(a.user_idx);
			a.friends.Add(idx);
			other.friends.Add(a.user_idx);
			MissionProgress(a, 3, 1);
			MissionProgress(other, 3, 1);
		}

		/// <summary>Deletes a friend, rejects a received request or cancels a sent one (both accounts).</summary>
		void FriendDelete(Account a, ulong idx)
		{
			var other = m_Store.Get(idx);
			a.friends.Remove(idx);
			a.friend_requests_sent.Remove(idx);
			a.friend_requests_received.Remove(idx);
			if (other != null)
			{
				other.friends.Remove(a.user_idx);
				other.friend_requests_sent.Remove(a.user_idx);
				other.friend_requests_received.Remove(a.user_idx);
			}
		}

		/// <summary>type: FriendDeleteType RECEIVE (1) rejects every received request, REQUEST (2) cancels every sent one.</summary>
		JsonObject FriendDeleteAll(Req r)
		{
			var a = r.Account;
			var list = r.Int("type") == 2 ? a.friend_requests_sent : a.friend_requests_received;
			foreach (var idx in list.ToList()) FriendDelete(a, idx);
			return new JsonObject();
		}
	}
}
