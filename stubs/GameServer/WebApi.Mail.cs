// Stand-in for the game's web API: mail box, events, league-oven inventory and coupons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class WebApi
	{
		const int MailDays = 15;
		const int ConnectEventSeconds = 600;
		/// <summary>Known coupon codes and the jewels their mail holds.</summary>
		public static readonly Dictionary<string, int> Coupons = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["WELCOME"] = 100 };

		void RegisterMail()
		{
			Auth("MailBox/getNewMailCount", NewMailCount);
			Auth("MailBox/initNewCount", r => new JsonObject { ["Missioncount"] = r.Account.missions.Values.Count(m => m.status == 1) });
			Auth("MailBox/getNewRemainTime", RemainTime);
			Auth("MailBox/getMailList", MailList);
			Auth("MailBox/getReward", MailReward);
			Auth("Event/getEventTable", r => new JsonObject { ["eventList"] = EventListJson(r.Account) });
			Auth("Event/getConnectingEvent", ConnectingEvent);
			Auth("Event/getReward", EventReward);
			Auth("inventory/getStatic", InventoryStatic);
			Auth("inventory/get", InventoryGet);
			Auth("inventory/startOpen", InventoryStartOpen);
			Auth("inventory/tryOpen", InventoryTryOpen);
			Auth("inventory/open", InventoryOpen);
			Auth("inventory/unlock", InventoryUnlock);
			Auth("coupon/set_use", UseCoupon);
		}

		JsonObject NewMailCount(Req r)
		{
			var a = r.Account;
			var o = new JsonObject
			{
				["Mailcount"] = a.mails.Count(m => m.is_new),
				["Inventorycount"] = a.slots.Count(s => s.Filled && s.opening_until.HasValue && s.opening_until.Value <= DateTime.UtcNow),
				["Eventcount"] = a.events.Values.Count(e => e.status == 1),
				["Friendcount"] = a.friend_requests_received.Count,
				["Clubcount"] = 0,
			};
			var invite = InviteJson(a);
			if (invite != null) o["ClubInvite"] = invite;
			return o;
		}

		JsonObject RemainTime(Req r)
		{
			var a = r.Account;
			var ovens = new JsonArray();
			foreach (var o in a.ovens.Values)
				ovens.Add(new JsonObject { ["oven_id"] = o.oven_id, ["remain_time"] = o.RemainTime });
			return new JsonObject
			{
				["shop_remain"] = new JsonObject
				{
					["gold_ads_time"] = SecondsUntil(a.gold_ads_at),
					["jewel_ads_time"] = SecondsUntil(a.jewel_ads_at),
					["refresh_remind_time"] = SecondsUntil(a.shop_refresh_at),
				},
				["oven_remain"] = ovens,
			};
		}

		JsonObject MailList(Req r)
		{
			var a = r.Account;
			a.mails.RemoveAll(m => m.create_date.AddDays(MailDays) <= DateTime.UtcNow);
			var list = new JsonArray();
			foreach (var m in a.mails)
			{
				list.Add(new JsonObject
				{
					["mail_idx"] = m.mail_idx,
					// the client shows the oven of its type (recv_type 1 keeps an oven id)
					["reward_oven_id"] = m.recv_type != 0 && m_Tables.Ovens.TryGetValue(m.reward_oven_id, out var row) ? row.type : m.reward_oven_id,
					["remain_time"] = SecondsUntil(m.create_date.AddDays(MailDays)),
					["title_key"] = m.title_key,
					["create_date"] = Date(m.create_date),
					["recv_type"] = m.recv_type,
					["send_id"] = m.send_id,
				});
				m.is_new = false;
			}
			return new JsonObject { ["result"] = list };
		}

		/// <summary>Opens a mail's box: its fixed goods, or its oven's goods, move into the account.</summary>
		JsonObject MailReward(Req r)
		{
			var a = r.Account;
			ulong idx = r.ULong("mail_idx");
			var mail = a.mails.FirstOrDefault(m => (uint)m.mail_idx == (uint)idx);
			if (mail == null) throw new ApiError(Err.DATA_IS_NULL);
			List<Goods> goods = mail.goods;
			if (goods == null)
			{
				OvenRow row = mail.recv_type == 0 ? m_Tables.OvenFor(mail.reward_oven_id, a.l_grade) : (m_Tables.Ovens.TryGetValue(mail.reward_oven_id, out var x) ? x : null);
				goods = RollOven(row, row == null ? a.l_grade : row.grade);
			}
			Give(a, goods);
			a.mails.Remove(mail);
			int ovenType = mail.recv_type == 0 ? mail.reward_oven_id : (m_Tables.Ovens.TryGetValue(mail.reward_oven_id, out var r2) ? r2.type : OvenKind.Event);
			return new JsonObject
			{
				["oven_info"] = GoodsJson(goods),
				["recv_type"] = mail.recv_type,
				["oven_type"] = ovenType,
				["oven_id"] = mail.recv_type == 0 ? 0 : mail.reward_oven_id,
				["mission_list"] = MissionsJson(a),
			};
		}

		// ---- events: a daily event (tab type 1), a connect event (2 = EventID.connectEvent) and a charge event (4) ----

		static readonly (int idx, int type, string title, int gold, int jewel)[] EventDefs =
		{
			(1, 1, "event_daily", 300, 0),
			(2, 2, "event_connect", 0, 20),
			(3, 4, "event_charge", 0, 50),
		};

		JsonArray EventListJson(Account a)
		{
			var list = new JsonArray();
			DateTime now = DateTime.UtcNow;
			foreach (var def in EventDefs)
			{
				if (!a.events.TryGetValue(def.idx, out var item)) continue;
				var id = new JsonObject();
				var amount = new JsonObject();
				if (def.gold > 0) { id["1"] = def.gold.ToString(); amount["1"] = def.gold.ToString(); }
				if (def.jewel > 0) { id["2"] = def.jewel.ToString(); amount["2"] = def.jewel.ToString(); }
				list.Add(new JsonObject
				{
					["panel"] = new JsonObject
					{
						["title_tab"] = def.title + "_tab",
						["title"] = def.title,
						["content"] = def.title + "_content",
						["type"] = def.type,
						["idx"] = def.idx,
						["term"] = Date(now.Date) + " ~ " + Date(now.Date.AddDays(7)),
						["server_time"] = Date(now),
						["end_date"] = Date(now.Date.AddDays(7)),
					},
					["item"] = new JsonArray(new JsonObject
					{
						["status"] = item.status,
						["event_idx"] = item.event_idx,
						["condition"] = item.condition,
						["reward"] = new JsonObject { ["id"] = id, ["amount"] = amount },
						["title"] = def.title + "_item",
					}),
				});
			}
			return list;
		}

		/// <summary>The connect event becomes receivable after ConnectEventSeconds online; chargeTime is what is left.</summary>
		JsonObject ConnectingEvent(Req r)
		{
			var a = r.Account;
			long left = 0;
			if (a.events.TryGetValue(r.Int("event_idx"), out var e) && e.status == 0)
			{
				left = SecondsUntil(a.last_login.AddSeconds(ConnectEventSeconds));
				if (left == 0) e.status = 1;
			}
			return new JsonObject { ["chargeTime"] = left };
		}

		JsonObject EventReward(Req r)
		{
			var a = r.Account;
			int idx = r.Int("event_idx");
			if (!a.events.TryGetValue(idx, out var e) || e.status != 1) throw new ApiError(Err.DATA_IS_NULL);
			e.status = 2;
			var def = EventDefs.First(d => d.idx == idx);
			var goods = new List<Goods>();
			if (def.gold > 0) goods.Add(new Goods(Cost.GOLD, 0, def.gold));
			if (def.jewel > 0) goods.Add(new Goods(Cost.JEWEL, 0, def.jewel));
			a.mails.Add(new Mail { mail_idx = m_Store.NextMailIdx(), recv_type = 0, reward_oven_id = OvenKind.Event, title_key = def.title, goods = goods });
			return new JsonObject();
		}

		// ---- league-oven inventory ----
		// slot_state: 0 Empty, 1 ImposibleOpen (another is opening), 2 StartOpen, 3 Open (timer running), 4 PosibleOpen (timer done)

		static int OpenPrice(int slotIndex) { return 50 * (slotIndex + 1); }

		static int JewelsToOpen(InventorySlot s)
		{
			long secs = s.opening_until.HasValue ? SecondsUntil(s.opening_until.Value) : s.open_time;
			return secs <= 0 ? 0 : (int)Math.Max(1, (secs + 599) / 600);
		}

		static int SlotState(Account a, InventorySlot s)
		{
			if (!s.Filled) return 0;
			if (s.opening_until.HasValue) return s.opening_until.Value > DateTime.UtcNow ? 3 : 4;
			return a.slots.Any(o => o.opening_until.HasValue && o.opening_until.Value > DateTime.UtcNow) ? 1 : 2;
		}

		InventorySlot Slot(Account a, int index)
		{
			if (index < 0 || index >= a.slots.Count || !a.slots[index].Filled) throw new ApiError(Err.DATA_IS_NULL);
			return a.slots[index];
		}

		JsonObject InventoryStatic(Req r)
		{
			var a = r.Account;
			var o = new JsonObject { ["emptyCount"] = a.slots.Count(s => !s.Filled) };
			int opening = a.slots.FindIndex(s => s.opening_until.HasValue && s.opening_until.Value > DateTime.UtcNow);
			if (opening >= 0)
			{
				o["remain_time"] = SecondsUntil(a.slots[opening].opening_until.Value);
				o["opening_index"] = opening;
			}
			return o;
		}

		JsonObject InventoryGet(Req r)
		{
			var a = r.Account;
			var result = new JsonArray();
			for (int i = 0; i < a.slots.Count; i++)
			{
				var s = a.slots[i];
				result.Add(new JsonObject
				{
					["slot_index"] = i,
					["reward_type"] = s.oven_type,
					["reward_id"] = s.oven_id,
					["slot_state"] = SlotState(a, s),
					["open_time"] = s.open_time,
					["open_jewel"] = s.Filled ? JewelsToOpen(s) : 0,
					["open_date"] = s.opening_until.HasValue ? Date(s.opening_until.Value.AddSeconds(-s.open_time)) : "",
					["remain_time"] = s.opening_until.HasValue ? SecondsUntil(s.opening_until.Value) : (long)s.open_time,
					["reward_grade"] = s.grade,
				});
			}
			var prices = new JsonArray();
			for (int i = 0; i < a.max_slot; i++) prices.Add(new JsonObject { ["price"] = OpenPrice(i) });
			return new JsonObject { ["result"] = result, ["open_price"] = prices, ["slot_count"] = a.slots.Count, ["max_slot"] = a.max_slot };
		}

		JsonObject InventoryStartOpen(Req r)
		{
			var a = r.Account;
			int index = r.Int("index");
			var s = Slot(a, index);
			if (SlotState(a, s) != 2) throw new ApiError(Err.OPEN_OVEN_ERROR);
			s.opening_until = DateTime.UtcNow.AddSeconds(s.open_time);
			return new JsonObject { ["index"] = index, ["remain_time"] = SecondsUntil(s.opening_until.Value) };
		}

		JsonObject InventoryTryOpen(Req r)
		{
			var a = r.Account;
			var s = Slot(a, r.Int("index"));
			var o = new JsonObject();
			if (!s.opening_until.HasValue) o["remain_time"] = (long)s.open_time;
			else if (s.opening_until.Value > DateTime.UtcNow) o["remain_time"] = SecondsUntil(s.opening_until.Value);
			return o;
		}

		/// <summary>Opens a slot's oven: free once its timer is done, else for jewels.</summary>
		JsonObject InventoryOpen(Req r)
		{
			var a = r.Account;
			int index = r.Int("index");
			var s = Slot(a, index);
			Pay(a, Cost.JEWEL, JewelsToOpen(s));
			m_Tables.Ovens.TryGetValue(s.oven_id, out var row);
			var goods = RollOven(row, s.grade);
			Give(a, goods);
			int ovenId = s.oven_id, ovenType = s.oven_type;
			s.oven_id = 0;
			s.opening_until = null;
			var o = new JsonObject { ["jewel"] = a.jewel, ["oven_info"] = GoodsJson(goods), ["oven_id"] = ovenId };
			if (a.ovens.TryGetValue(ovenId, out var own))
			{
				o["open_count"] = own.open_count;
				o["remain_time"] = own.RemainTime;
				o["last_update_date"] = Date(own.last_update_date);
			}
			o["oven_type"] = ovenType;
			o["slot_index"] = index;
			o["mission_list"] = MissionsJson(a);
			return o;
		}

		JsonObject InventoryUnlock(Req r)
		{
			var a = r.Account;
			if (a.slots.Count >= a.max_slot) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			Pay(a, Cost.JEWEL, OpenPrice(a.slots.Count));
			a.slots.Add(new InventorySlot());
			return new JsonObject { ["used_jewel"] = a.jewel, ["slot_index"] = a.slots.Count - 1 };
		}

		// ---- the season's end ----

		/// <summary>Ends the season: the players, in the ranking's order, get their rank range's rewards (SeasonJson) by mail,
		/// and a medal with its notice at their next login; the ranking is kept as last season's.</summary>
		public void EndSeason()
		{
			lock (m_Store.Sync)
			{
				var ranked = Ranked();
				var ranges = SeasonJson()["reward"].AsObject();
				for (int i = 0; i < ranked.Count; i++)
				{
					var a = ranked[i];
					int rank = i + 1;
					var range = ranges.FirstOrDefault(kv => StaticTables.Csv(kv.Key, '_') is var mm && mm[0] <= rank && rank <= mm[1]);
					if (range.Value == null) continue;
					var goods = new List<Goods>();
					foreach (JsonNode g in range.Value.AsArray())
					{
						int type = (int)g["reward_type"], id = (int)g["goods_id"], value = (int)g["value"];
						if (type == 1 || type == 2) goods.Add(new Goods(type == 1 ? Cost.GOLD : Cost.JEWEL, 0, value));
						else if (type == 7)
							for (int n = 0; n < value; n++)
								a.mails.Add(new Mail { mail_idx = m_Store.NextMailIdx(), recv_type = 0, reward_oven_id = id, title_key = "mail_season_reward" });
						else if (type == 14)
						{
							a.season_medal = (uint)id;
							a.notify_rank = rank;
						}
					}
					if (goods.Count > 0)
						a.mails.Add(new Mail { mail_idx = m_Store.NextMailIdx(), recv_type = 0, reward_oven_id = OvenKind.Event, title_key = "mail_season_reward", goods = goods });
				}
				m_PrevRanks = ranked.Select((x, i) => RankJson(x, i + 1)).ToList();
			}
		}

		JsonObject UseCoupon(Req r)
		{
			var a = r.Account;
			string code = r.Str("coupon_id").Trim();
			if (!Coupons.TryGetValue(code, out int jewels)) throw new ApiError(Err.INVALID_COUPON);
			if (a.used_coupons.Contains(code)) throw new ApiError(Err.USED_COUPON_ACCOUNT);
			a.used_coupons.Add(code);
			a.mails.Add(new Mail
			{
				mail_idx = m_Store.NextMailIdx(), recv_type = 1, reward_oven_id = m_Tables.OvenFor(OvenKind.Event, 1)?.id ?? 0,
				title_key = "mail_coupon", goods = new List<Goods> { new Goods(Cost.JEWEL, 0, jewels) },
			});
			return new JsonObject();
		}
	}
}
