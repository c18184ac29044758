// Stand-in for the game's web API: the static tables (staticdata.json) the server reads for its rules.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>CostType numbers as the client reads cost_type (event reward keys: 1 gold, 2 jewel, 6 cookie).</summary>
	public static class Cost
	{
		public const int GOLD = 1, JEWEL = 2, CASH = 3, L_POINT = 4, EXP = 5, COOKIE = 6, OVEN = 7, FORMATION = 8, ADS = 9;
	}

	/// <summary>OvenType numbers (src/Didaccino/CS/Protocol/OvenType.cs).</summary>
	public static class OvenKind
	{
		public const int Free = 1, League = 2, Normal = 4, Event = 7, Club = 8;
	}

	public class ShopItem
	{
		public int id, group, l_grade, sell_type, sell_price, display_order;
		public List<int> types = new List<int>(), ids = new List<int>(), amounts = new List<int>();
		public string product_name;
	}

	public class OvenRow
	{
		public int id, type, grade, gold_min, gold_max, cookie_count, legend, hero, rare, goal_count, open_limit_time;
	}

	public class StaticTables
	{
		public JsonObject Root { get; private set; }
		public Dictionary<int, int> CookieRarity = new Dictionary<int, int>();
		public Dictionary<int, int> CookieGrade = new Dictionary<int, int>();
		/// <summary>rarity -> level -> (count, price).</summary>
		public Dictionary<int, Dictionary<int, (int count, int price)>> CookieLevelUp = new Dictionary<int, Dictionary<int, (int, int)>>();
		public SortedDictionary<int, int> PlayerLevelExp = new SortedDictionary<int, int>();
		public Dictionary<int, ShopItem> Shop = new Dictionary<int, ShopItem>();
		public Dictionary<int, OvenRow> Ovens = new Dictionary<int, OvenRow>();
		public List<(int id, int user_level, int shop_id)> Formations = new List<(int, int, int)>();
		public Dictionary<int, JsonObject> Missions = new Dictionary<int, JsonObject>();
		public List<(int grade, int min, int max)> Leagues = new List<(int, int, int)>();

		public static StaticTables Load(string path)
		{
			var t = new StaticTables();
			t.Root = JsonNode.Parse(File.ReadAllText(path)).AsObject();
			foreach (var n in Arr(t.Root, "cookieinfo"))
			{
				t.CookieRarity[I(n, "id")] = I(n, "rarity");
				t.CookieGrade[I(n, "id")] = I(n, "league_grade");
			}
			foreach (var n in Arr(t.Root, "cookie_levelupinfo"))
			{
				int r = I(n, "rarity");
				if (!t.CookieLevelUp.ContainsKey(r)) t.CookieLevelUp[r] = new Dictionary<int, (int, int)>();
				t.CookieLevelUp[r][I(n, "level")] = (I(n, "count"), I(n, "price"));
			}
			foreach (var n in Arr(t.Root, "player_levelupinfo"))
				t.PlayerLevelExp[I(n, "p_level")] = I(n, "p_level_exp");
			foreach (var n in Arr(t.Root, "shopinfo"))
			{
				var s = new ShopItem
				{
					id = I(n, "shop_item_id"), group = I(n, "shop_group_type"), l_grade = I(n, "shop_item_l_grade"),
					sell_type = I(n, "shop_item_sell_type"), sell_price = I(n, "shop_item_sell_price"), display_order = I(n, "shop_item_display_order"),
					types = Csv(S(n, "shop_item_type")), ids = Csv(S(n, "shop_item_type_id")), amounts = Csv(S(n, "shop_item_amonut")),
					product_name = S(n, "product_name"),
				};
				t.Shop[s.id] = s;
			}
			foreach (var n in Arr(t.Root, "oveninfo"))
			{
				var g = Csv(S(n, "provide_gold"), '~');
				var o = new OvenRow
				{
					id = I(n, "oven_id"), type = I(n, "oven_type"), grade = I(n, "open_grade"),
					gold_min = g.Count > 0 ? g[0] : 0, gold_max = g.Count > 1 ? g[1] : 0,
					cookie_count = I(n, "provide_cookie_count"), legend = I(n, "legend_decide"), hero = I(n, "hero_decide"),
					rare = I(n, "rare_decide"), goal_count = I(n, "oven_goal_count"), open_limit_time = I(n, "oven_open_limit_time"),
				};
				t.Ovens[o.id] = o;
			}
			foreach (var n in Arr(t.Root, "deck_formationinfo"))
				t.Formations.Add((I(n, "id"), I(n, "user_level"), I(n, "shop_id")));
			foreach (var n in Arr(t.Root, "mission_info"))
				t.Missions[I(n, "id")] = n.AsObject();
			foreach (var n in Arr(t.Root, "leagueinfo"))
				t.Leagues.Add((I(n, "grade"), I(n, "point_min"), I(n, "point_max")));
			return t;
		}

		/// <summary>The oven of a type for a league grade (first row), or null.</summary>
		public OvenRow OvenFor(int type, int grade)
		{
			return Ovens.Values.FirstOrDefault(o => o.type == type && o.grade == grade)
				?? Ovens.Values.FirstOrDefault(o => o.type == type);
		}

		public int GradeForPoint(int l_point)
		{
			foreach (var l in Leagues)
				if (l.min <= l_point && l_point < l.max) return l.grade;
			return Leagues.Count > 0 ? Leagues[Leagues.Count - 1].grade : 1;
		}

		/// <summary>Adds exp as the client counts it: exp within the level; p_level_exp of a level is what it needs to reach the next.</summary>
		public void AddExp(Account a, int amount)
		{
			a.exp += amount;
			while (PlayerLevelExp.TryGetValue(a.level, out int need) && need > 0 && a.exp >= need)
			{
				a.exp -= need;
				a.level++;
			}
		}

		public int Rarity(int cookie_id)
		{
			return CookieRarity.TryGetValue(cookie_id, out int r) ? r : 1;
		}

		public static IEnumerable<JsonNode> Arr(JsonNode n, string key)
		{
			var a = n[key] as JsonArray;
			return a == null ? Enumerable.Empty<JsonNode>() : a.Where(x => x != null);
		}

		public static int I(JsonNode n, string key)
		{
			var v = n[key];
			if (v == null) return 0;
			if (v is JsonValue jv)
			{
				if (jv.TryGetValue(out int i)) return i;
				if (jv.TryGetValue(out double d)) return (int)d;
				if (jv.TryGetValue(out bool b)) return b ? 1 : 0;
				if (jv.TryGetValue(out string s) && int.TryParse(s, out i)) return i;
			}
			return 0;
		}

		public static string S(JsonNode n, string key)
		{
			var v = n[key];
			if (v == null) return "";
			return v is JsonValue jv && jv.TryGetValue(out string s) ? s : v.ToJsonString();
		}

		public static List<int> Csv(string text, char sep = ',')
		{
			var list = new List<int>();
			foreach (var p in (text ?? "").Split(sep))
				if (int.TryParse(p.Trim(), out int v)) list.Add(v);
			return list;
		}
	}
}
