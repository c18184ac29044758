// Stand-in for the game's web API: shop, purchases, cookie upgrade, ovens, decks and attendance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class WebApi
	{
		const int AdCooldownSeconds = 60;
		readonly HashSet<string> m_PaidOrders = new HashSet<string>();

		void RegisterShop()
		{
			Auth("Shop/getShopList", r => ShopInfoJson(r.Account));
			Auth("Shop/refreshShopList", RefreshShopList);
			Auth("Shop/buyShop", BuyShop);
			Auth("Shop/buyFormation", BuyShop);
			Auth("Shop", r => new JsonObject());   // completeCash: "Shop/"
			Auth("Shop/verify_product", VerifyProduct);
			Auth("ShopEvent/refresh", r => new JsonObject { ["event"] = new JsonObject(), ["remain_time"] = SecondsUntil(r.Account.shop_refresh_at) });
			Auth("Upgrade/Cookie", UpgradeCookie);
			Auth("Oven/openOven", OpenOven);
			Auth("oven/getLeagueOvenCount", r => new JsonObject { ["league_info"] = OvensJson(r.Account) });
			Auth("Deck/setDeckCookie", SetDeckCookie);
			Auth("Deck/changeDeckformation", ChangeDeckFormation);
			Auth("Attend/DailyAttend", DailyAttend);
		}

		static long SecondsUntil(DateTime utc)
		{
			return Math.Max(0, (long)Math.Ceiling((utc - DateTime.UtcNow).TotalSeconds));
		}

		/// <summary>A value of static_data, or of shop_config[0].Data.</summary>
		int ConfigInt(string key, int def)
		{
			var n = m_Tables.Root["static_data"];
			if (n != null && n[key] != null) return StaticTables.I(n, key);
			var shop = (m_Tables.Root["shop_config"] as JsonArray)?[0]?["Data"];
			return shop != null && shop[key] != null ? StaticTables.I(shop, key) : def;
		}

		/// <summary>Draws one cookie offer per slot of the cookie row (display order), of the account's league grade or below.</summary>
		void RollShopCookies(Account a)
		{
			a.shop_cookie_list.Clear();
			a.shop_cookie_buy_count.Clear();
			foreach (var slot in m_Tables.Shop.Values.Where(s => s.group == 1 && s.l_grade <= Math.Max(1, (int)a.l_grade)).GroupBy(s => s.display_order).OrderBy(g => g.Key))
			{
				var pool = slot.Select(s => s.id).ToList();
				a.shop_cookie_list.Add(pool[m_Store.RandomInt(0, pool.Count - 1)]);
				a.shop_cookie_buy_count.Add(0);
			}
			a.shop_refresh_at = DateTime.UtcNow.AddHours(8);
		}

		void AddAdsFields(JsonObject o, Account a)
		{
			o["jewel_ads_time"] = SecondsUntil(a.jewel_ads_at);
			o["jewel_ads_count"] = a.jewel_ads_count;
			o["jewel_ads_multiple"] = 1.0;
			o["next_jewel_ads_multiple"] = 1.0;
			o["gold_ads_time"] = SecondsUntil(a.gold_ads_at);
			o["gold_ads_count"] = a.gold_ads_count;
			o["gold_ads_multiple"] = 1.0;
			o["next_gold_ads_multiple"] = 1.0;
			o["server_time"] = Date(DateTime.UtcNow);
		}

		JsonObject ShopInfoJson(Account a)
		{
			if (a.shop_cookie_list.Count == 0 || a.shop_refresh_at <= DateTime.UtcNow)
			{
				RollShopCookies(a);
				a.refresh_ads_count = a.refresh_jewel_count = 0;
			}
			var o = new JsonObject
			{
				["cookie_list"] = string.Join(",", a.shop_cookie_list),
				["cookie_buy_count_list"] = string.Join(",", a.shop_cookie_buy_count),
				["refresh_ads_count"] = a.refresh_ads_count,
				["refresh_jewel_count"] = a.refresh_jewel_count,
				["refresh_remind_time"] = SecondsUntil(a.shop_refresh_at),
			};
			AddAdsFields(o, a);
			return o;
		}

		JsonObject RefreshShopList(Req r)
		{
			var a = r.Account;
			int type = r.Int("refresh_type");
			if (type == Cost.ADS)
			{
				if (a.refresh_ads_count >= ConfigInt("shop_config_cshop_refresh_ads_max", 3)) throw new ApiError(Err.REFRESH_COUNT_OVER);
				a.refresh_ads_count++;
			}
			else
			{
				if (a.refresh_jewel_count >= ConfigInt("shop_config_cshop_refresh_jewel_max", 5)) throw new ApiError(Err.REFRESH_COUNT_OVER);
				Pay(a, Cost.JEWEL, ConfigInt("shop_config_cshop_refresh_jewel_price", 20));
				a.refresh_jewel_count++;
			}
			int ads = a.refresh_ads_count, jewels = a.refresh_jewel_count;
			RollShopCookies(a);
			a.refresh_ads_count = ads;
			a.refresh_jewel_count = jewels;
			var o = ShopInfoJson(a);
			o["jewel_count"] = a.jewel;
			return o;
		}

		/// <summary>Shop/buyShop and Shop/buyFormation: takes the price (gold or jewels; an ad is free once per cooldown) and adds the goods.</summary>
		JsonObject BuyShop(Req r)
		{
			var a = r.Account;
			if (!m_Tables.Shop.TryGetValue(r.Int("id"), out var item) || item.sell_type == Cost.CASH)
				throw new ApiError(Err.BUY_NOT_ITEM);
			bool formationPath = r.Path == "shop/buyformation";
			if (formationPath != item.types.Contains(Cost.FORMATION)) throw new ApiError(Err.BUY_NOT_ITEM);
			if (item.types.Contains(Cost.FORMATION) && item.ids.All(id => a.formations.Contains(id))) throw new ApiError(Err.BUY_NOT_ITEM);

			if (item.sell_type == Cost.ADS)
			{
				bool jewelAd = item.types.Contains(Cost.JEWEL);
				DateTime at = jewelAd ? a.jewel_ads_at : a.gold_ads_at;
				if (at > DateTime.UtcNow) throw new ApiError(Err.ADS_NOT_CHARGE);
				if (jewelAd) { a.jewel_ads_at = DateTime.UtcNow.AddSeconds(AdCooldownSeconds); a.jewel_ads_count++; }
				else { a.gold_ads_at = DateTime.UtcNow.AddSeconds(AdCooldownSeconds); a.gold_ads_count++; }
			}
			else
			{
				// a cookie of the personal row costs more with each purchase: price x (1 + bought x multiple), rounded up
				int row = a.shop_cookie_list.IndexOf(item.id);
				double multiple = (double)((m_Tables.Root["shop_config"] as JsonArray)?[0]?["Data"]?["shop_config_cookie_multiple"] ?? 0.0);
				Pay(a, item.sell_type, row < 0 ? item.sell_price : (int)Math.Ceiling(item.sell_price * (1 + a.shop_cookie_buy_count[row] * multiple)));
			}

			var reward = new List<Goods>();
			List<Goods> ovenGoods = null;
			int ovenId = 0;
			for (int i = 0; i < item.types.Count; i++)
			{
				int id = i < item.ids.Count ? item.ids[i] : 0;
				int amount = i < item.amounts.Count ? item.amounts[i] : 1;
				reward.Add(new Goods(item.types[i], id, amount));
				if (item.types[i] == Cost.OVEN)
				{
					// an oven is opened at once; the shop names the oven type, the row is the one of the item's grade
					var row = m_Tables.OvenFor(id, Math.Max(1, item.l_grade));
					ovenId = row == null ? 0 : row.id;
					ovenGoods = RollOven(row, row == null ? a.l_grade : row.grade);
					Give(a, ovenGoods);
				}
				else
				{
					a.AddGoods(reward[reward.Count - 1], m_Tables);
				}
			}
			int slot = a.shop_cookie_list.IndexOf(item.id);
			if (slot >= 0) a.shop_cookie_buy_count[slot]++;

			var o = new JsonObject();
			AddAdsFields(o, a);
			o["reward"] = GoodsJson(reward);
			o["jewel_count"] = a.jewel;
			o["gold_count"] = a.gold;
			if (ovenGoods != null)
			{
				o["oven_info"] = GoodsJson(ovenGoods);
				o["oven_id"] = ovenId;
			}
			else if (reward.Count > 0 && reward[0].cost_type == Cost.COOKIE)
			{
				o["id"] = reward[0].id;
				o["amount"] = reward[0].amount;
				o["cost_type"] = reward[0].cost_type;
			}
			o["mission_list"] = MissionsJson(a);
			return o;
		}

		/// <summary>
		/// Cash products: an order id counts as paid only when it starts with "paid-" (made by a test's own
		/// paid SDK call: "paid-&lt;product_name&gt;[-...]"), once per order. "0" (confirm shipping) finds nothing pending.
		/// </summary>
		JsonObject VerifyProduct(Req r)
		{
			var a = r.Account;
			string order = r.Str("order_id");
			ShopItem product = null;
			if (order.StartsWith("paid-") && !m_PaidOrders.Contains(order))
			{
				string rest = order.Substring(5);
				product = m_Tables.Shop.Values.Where(s => s.sell_type == Cost.CASH && !string.IsNullOrEmpty(s.product_name)
						&& (rest == s.product_name || rest.StartsWith(s.product_name + "-")))
					.OrderByDescending(s => s.product_name.Length).FirstOrDefault();
			}
			if (product == null)
				return new JsonObject { ["is_product"] = false, ["jewel_count"] = a.jewel };
			m_PaidOrders.Add(order);
			int bought = 0;
			for (int i = 0; i < product.types.Count; i++)
			{
				var g = new Goods(product.types[i], i < product.ids.Count ? product.ids[i] : 0, i < product.amounts.Count ? product.amounts[i] : 0);
				a.AddGoods(g, m_Tables);
				if (g.cost_type == Cost.JEWEL) bought += g.amount;
			}
			if (a.events.TryGetValue(3, out var charge) && charge.status == 0 && bought >= charge.condition) charge.status = 1;
			return new JsonObject { ["is_product"] = true, ["jewel_count"] = a.jewel };
		}

		JsonObject UpgradeCookie(Req r)
		{
			var a = r.Account;
			ushort id = (ushort)r.Int("id");
			if (!a.cookies.TryGetValue(id, out var c)) throw new ApiError(Err.COOKIE_COUNT_ERROR);
			int rarity = m_Tables.Rarity(id);
			if (!m_Tables.CookieLevelUp.TryGetValue(rarity, out var rows) || !rows.TryGetValue(c.level, out var row))
				throw new ApiError(Err.UPGRADE_COOKIE_MAX_LEVEL_ERROR);
			if (c.count < row.count) throw new ApiError(Err.UPGRADE_COOKIE_COUNT_ERROR);
			Pay(a, Cost.GOLD, row.price);
			c.count -= row.count;
			c.level++;
			int exp = Math.Max(1, row.price / 10);
			MissionProgress(a, 4, 1);
			var (levelReward, newFormations) = GiveExp(a, exp);

			var o = new JsonObject
			{
				["id"] = c.id,
				["level"] = c.level,
				["count"] = c.count,
				["remain_jewel"] = a.jewel,
				["remain_gold"] = a.gold,
				["cookie_reward"] = GoodsJson(new[] { new Goods(Cost.EXP, 0, exp) }),
			};
			if (levelReward != null) o["level_reward"] = GoodsJson(levelReward);
			o["user_level"] = a.level;
			o["user_exp"] = a.exp;
			o["new_formation"] = Ints(newFormations);
			return o;
		}

		JsonObject OpenOven(Req r)
		{
			var a = r.Account;
			int oven_id = r.Int("oven_id");
			if (!a.ovens.TryGetValue(oven_id, out var oven) || !m_Tables.Ovens.TryGetValue(oven_id, out var row))
				throw new ApiError(Err.OPEN_OVEN_ERROR);
			if (oven.RemainTime > 0) throw new ApiError(Err.OPEN_OVEN_ERROR);
			if (row.type == OvenKind.League && oven.open_count < row.goal_count) throw new ApiError(Err.OPEN_OVEN_ERROR);
			var goods = RollOven(row, row.grade);
			Give(a, goods);
			MissionProgress(a, 5, 1);
			if (row.type == OvenKind.League) oven.open_count = 0;
			oven.ready_at = DateTime.UtcNow.AddSeconds(row.open_limit_time);
			oven.last_update_date = DateTime.UtcNow;
			var o = OvenJson(oven);
			o["oven_info"] = GoodsJson(goods);
			o["mission_list"] = MissionsJson(a);
			return o;
		}

		JsonObject SetDeckCookie(Req r)
		{
			var a = r.Account;
			int deck_num = r.Int("deck_num");
			int formation = r.Int("formation_num");
			int next = r.Int("next_deck_num", deck_num);
			var deck = a.decks.FirstOrDefault(d => d.deck_num == deck_num);
			if (deck == null || a.decks.All(d => d.deck_num != next)) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			var ids = StaticTables.Csv(r.Str("c_ids")).Select(i => (ushort)i).ToList();
			if (ids.Count == 0) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			if (ids.Distinct().Count() != ids.Count) throw new ApiError(-18);   // STATUS_OVERLAP_COOKIE_ID_ERROR
			if (ids.Any(i => !a.cookies.ContainsKey(i))) throw new ApiError(Err.INT_COOKIE_ID_ERROR);
			if (!a.formations.Contains(formation)) throw new ApiError(Err.FORMATION_LEVEL_ERROR);
			deck.c_ids = ids;
			deck.formation_num = formation;
			a.current_deck = next;
			return new JsonObject
			{
				["deck_num"] = deck_num,
				["c_ids"] = deck.CIds,
				["formation_num"] = formation,
				["next_deck_num"] = next,
			};
		}

		JsonObject ChangeDeckFormation(Req r)
		{
			var a = r.Account;
			int deck_num = r.Int("deck_num");
			int formation = r.Int("formation_num");
			var deck = a.decks.FirstOrDefault(d => d.deck_num == deck_num);
			if (deck == null) throw new ApiError(Err.PARAMS_VALUE_ERROR);
			if (!a.formations.Contains(formation)) throw new ApiError(Err.FORMATION_LEVEL_ERROR);
			deck.formation_num = formation;
			return new JsonObject { ["deck_num"] = deck_num, ["formation_num"] = formation };
		}

		/// <summary>The event bundle's attendance table (the daily popup), when the store runs the attendance event: this
		/// week's 7 days as DailyAttend gives them.</summary>
		JsonObject WithAttend(JsonObject eventText)
		{
			if (!m_Store.AttendanceEvent) return eventText;
			var rows = new JsonArray();
			DateTime start = DateTime.UtcNow.Date;
			for (int order = 1; order <= 7; order++)
				rows.Add(new JsonObject
				{
					["attend_type"] = 1,
					["order"] = order,
					["reward_type"] = order == 7 ? 7 : order % 2 == 1 ? 1 : 2,
					["oven_id"] = order == 7 ? OvenKind.Normal : 0,
					["value"] = order == 7 ? 1 : order % 2 == 1 ? 100 * order : 10,
					["start_date"] = Date(start),
					["end_date"] = Date(start.AddDays(7)),
				});
			eventText["attend"] = rows;
			return eventText;
		}

		/// <summary>One attendance a day: days 1-6 of a 7-day round give gold or jewels, day 7 an oven.</summary>
		JsonObject DailyAttend(Req r)
		{
			var a = r.Account;
			if (a.last_attend.HasValue && a.last_attend.Value.Date == DateTime.UtcNow.Date) throw new ApiError(Err.DATA_IS_NULL);
			a.last_attend = DateTime.UtcNow;
			a.attend_count++;
			int order = (a.attend_count - 1) % 7 + 1;
			var o = new JsonObject { ["order"] = order };
			if (order == 7)
			{
				var row = m_Tables.OvenFor(OvenKind.Normal, a.l_grade);
				var goods = RollOven(row, a.l_grade);
				Give(a, goods);
				o["reward_type"] = 7;
				o["oven_id"] = row == null ? 0 : row.type;   // the client takes it as the oven's type
				o["value"] = 1;
				o["oven_info"] = GoodsJson(goods);
			}
			else if (order % 2 == 1)
			{
				int gold = 100 * order;
				a.gold += gold;
				o["reward_type"] = 1;
				o["oven_id"] = 0;
				o["value"] = gold;
			}
			else
			{
				a.jewel += 10;
				o["reward_type"] = 2;
				o["oven_id"] = 0;
				o["value"] = 10;
			}
			o["mission_list"] = MissionsJson(a);
			return o;
		}
	}
}
