// Stand-in for the game's web API: HTTP on loopback, form fields in, JSON out, paths matched case-insensitively.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class ApiError : Exception
	{
		public int Code;
		public ApiError(int code) : base("retcode " + code) { Code = code; }
	}

	/// <summary>ErrorType numbers (src/Didaccino/ErrorType.cs) the stand-in answers with.</summary>
	public static class Err
	{
		public const int VERSION_ERROR = -2, PARAMS_ERROR = -3, INVALID_ACESS_TOKEN = -5, GET_USER_ERROR = -10, DATA_IS_NULL = -11,
			ALREADY_NICK_NAME = -17, INT_COOKIE_ID_ERROR = -19, COOKIE_COUNT_ERROR = -20, FORMATION_LEVEL_ERROR = -21,
			PARAMS_VALUE_ERROR = -23, OPEN_OVEN_ERROR = -24, UPGRADE_COOKIE_MAX_LEVEL_ERROR = -26, UPGRADE_COOKIE_COUNT_ERROR = -27,
			GOLD_ERROR = -28, REFRESH_COUNT_OVER = -34, ADS_NOT_CHARGE = -35, NOT_FIND_FRIEND = -38, ALREADY_FRIEND = -39,
			ALREADY_RECEIVE_FRIEND = -40, ALREADY_REQUEST_FRIEND = -41, BUY_NOT_ITEM = -46,
			ALREADY_COMPLETED_TUTORIAL = -47, STRING_VALUE_IS_NULL = -48, JEWEL_ERROR = -49, INVALID_MISSION_ID = -50,
			STRING_VALUE_IS_TOO_LONG = -51, CLUB_NAME_IS_TOO_LONG = -57, CLUB_EXPLANATION_IS_TOO_LONG = -58, ALREADY_JOIN_CLUB = -59,
			CLUB_POINT_FAIL = -61, CLUB_COUNT_FULL = -62, CLUB_INVITE_ERROR = -63, CLUB_NOT_EXIST = -64, CLUB_AUTHORITY_ERROR = -67,
			EXIST_CLUB_NAME = -73, INVALID_COUPON = -74, USED_COUPON_ACCOUNT = -76;
	}

	public class Req
	{
		public string Path;
		public string Host;
		public Dictionary<string, string> Form = new Dictionary<string, string>(StringComparer.Ordinal);
		public Account Account;   // set for paths that need a login

		public string Str(string key, string def = "")
		{
			return Form.TryGetValue(key, out var v) ? v : def;
		}

		public int Int(string key, int def = 0)
		{
			return Form.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : def;
		}

		public ulong ULong(string key)
		{
			return Form.TryGetValue(key, out var v) && ulong.TryParse(v, out ulong i) ? i : 0;
		}
	}

	public partial class WebApi
	{
		readonly Server m_Server;
		readonly AccountStore m_Store;
		readonly StaticTables m_Tables;
		HttpListener m_Listener;
		Thread m_Thread;

		/// <summary>Paths answered without a login (no user_idx/access_token yet).</summary>
		readonly Dictionary<string, Func<Req, JsonObject>> m_Open = new Dictionary<string, Func<Req, JsonObject>>();
		/// <summary>Paths that need user_idx + access_token (or access_token alone).</summary>
		readonly Dictionary<string, Func<Req, JsonObject>> m_Auth = new Dictionary<string, Func<Req, JsonObject>>();

		public WebApi(Server server)
		{
			m_Server = server;
			m_Store = server.Accounts;
			m_Tables = server.Tables;
			RegisterLogin();
			RegisterShop();
			RegisterMail();
			RegisterSocial();
			RegisterClub();
		}

		void Open(string path, Func<Req, JsonObject> f) { m_Open[path.ToLowerInvariant()] = f; }
		void Auth(string path, Func<Req, JsonObject> f) { m_Auth[path.ToLowerInvariant()] = f; }

		public void Start(int port)
		{
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
			m_Listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
			m_Listener.Start();
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer.WebApi" };
			m_Thread.Start();
		}

		public void Stop()
		{
			try { m_Listener?.Stop(); m_Listener?.Close(); } catch (Exception) { }
			m_Listener = null;
		}

		void Loop()
		{
			var listener = m_Listener;
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			string text;
			try
			{
				text = Answer(ctx.Request);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("web API error on {0}: {1}", ctx.Request.Url, e);
				text = "{\"retcode\":9999}";
			}
			try
			{
				byte[] body = Encoding.UTF8.GetBytes(text ?? "");
				ctx.Response.StatusCode = 200;
				ctx.Response.ContentType = text == null ? "text/plain" : "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.OutputStream.Close();
			}
			catch (Exception) { }
		}

		/// <summary>The reply text: JSON with retcode last, or null (empty 200) for the analytics posts.</summary>
		string Answer(HttpListenerRequest http)
		{
			var req = new Req { Path = http.Url.AbsolutePath.Trim('/').ToLowerInvariant(), Host = http.Url.Authority };
			ParseForm(http.Url.Query.TrimStart('?'), req.Form);
			if (http.HasEntityBody)
			{
				using (var r = new StreamReader(http.InputStream, Encoding.UTF8))
					ParseForm(r.ReadToEnd(), req.Form);
			}

			if (req.Path.StartsWith("gameevent_") || req.Path == "eventanalysis")
				return null;
			if (req.Path.StartsWith("assetbundles/"))
				return BundleFile(req.Path.Substring(req.Path.LastIndexOf('/') + 1));
			// The client's first request (Login/checkVersion) goes to its built-in base URL, whose path has a
			// product folder before the API path: leading folders are dropped until a known path remains.
			while (!m_Open.ContainsKey(req.Path) && !m_Auth.ContainsKey(req.Path) && req.Path.IndexOf('/') > 0)
				req.Path = req.Path.Substring(req.Path.IndexOf('/') + 1);

			JsonObject reply;
			try
			{
				lock (m_Store.Sync)
				{
					if (m_Open.TryGetValue(req.Path, out var open))
					{
						reply = open(req);
					}
					else if (m_Auth.TryGetValue(req.Path, out var auth))
					{
						req.Account = Authorize(req);
						reply = auth(req);
					}
					else
					{
						Console.Error.WriteLine("web API: unknown path /{0}", req.Path);
						throw new ApiError(Err.PARAMS_ERROR);
					}
				}
			}
			catch (ApiError e)
			{
				reply = new JsonObject { ["retcode"] = e.Code };
			}
			if (reply == null) reply = new JsonObject();
			if (!reply.ContainsKey("retcode")) reply["retcode"] = 1;
			return reply.ToJsonString();
		}

		Account Authorize(Req req)
		{
			string token = req.Str("access_token");
			Account a = null;
			ulong idx = req.ULong("user_idx");
			if (idx != 0) a = m_Store.Get(idx);
			else a = m_Store.FindByToken(token);
			if (a == null || string.IsNullOrEmpty(token) || a.access_token != token)
				throw new ApiError(Err.INVALID_ACESS_TOKEN);
			return a;
		}

		static void ParseForm(string text, Dictionary<string, string> form)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (var part in text.Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string k = Unescape(eq < 0 ? part : part.Substring(0, eq));
				string v = eq < 0 ? "" : Unescape(part.Substring(eq + 1));
				form[k] = v;
			}
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// ---- shared JSON pieces ----

		public static string Date(DateTime utc)
		{
			return utc.ToString("yyyy-MM-dd HH:mm:ss");
		}

		static JsonArray GoodsJson(IEnumerable<Goods> goods)
		{
			var a = new JsonArray();
			foreach (var g in goods)
				a.Add(new JsonObject { ["id"] = g.id, ["amount"] = g.amount, ["cost_type"] = g.cost_type });
			return a;
		}

		static JsonArray Ints(IEnumerable<int> values)
		{
			var a = new JsonArray();
			foreach (var v in values) a.Add(v);
			return a;
		}

		static JsonObject OvenJson(AccountOven o)
		{
			return new JsonObject
			{
				["oven_id"] = o.oven_id,
				["open_count"] = o.open_count,
				["remain_time"] = o.RemainTime,
				["last_update_date"] = Date(o.last_update_date),
			};
		}

		static JsonArray OvensJson(Account a)
		{
			var arr = new JsonArray();
			foreach (var o in a.ovens.Values) arr.Add(OvenJson(o));
			return arr;
		}

		static JsonArray MissionsJson(Account a)
		{
			var arr = new JsonArray();
			foreach (var m in a.missions.Values.OrderBy(m => m.mission_id))
				arr.Add(new JsonObject { ["mission_id"] = m.mission_id, ["mission_result"] = m.mission_result, ["status"] = m.status });
			return arr;
		}

		/// <summary>Adds exp and raises the level per player_levelupinfo; returns the level reward goods (null when no level-up) and,
		/// on a level-up, every formation the level unlocks (the level-up popup shows the last 2-4 of them).</summary>
		(List<Goods> reward, List<int> formations) GiveExp(Account a, int amount)
		{
			int old = a.level;
			m_Tables.AddExp(a, amount);
			if (a.level == old) return (null, new List<int>());
			var reward = new List<Goods> { new Goods(Cost.JEWEL, 0, 10 * (a.level - old)) };
			foreach (var g in reward) a.AddGoods(g, m_Tables);
			var levelFormations = new List<int>();
			foreach (var f in m_Tables.Formations)
				if (f.shop_id == 0 && f.user_level <= a.level)
				{
					if (!a.formations.Contains(f.id)) a.formations.Add(f.id);
					levelFormations.Add(f.id);
				}
			return (reward, levelFormations);
		}

		/// <summary>Rolls the goods of an oven: gold in its range and its cookies by rarity (at least its rare/hero/legend counts).</summary>
		List<Goods> RollOven(OvenRow row, int grade)
		{
			var goods = new List<Goods>();
			if (row == null) return goods;
			int gold = row.gold_max > row.gold_min ? m_Store.RandomInt(row.gold_min, row.gold_max) : row.gold_min;
			if (gold > 0) goods.Add(new Goods(Cost.GOLD, 0, gold));
			var byRarity = new Dictionary<int, int> { [4] = row.legend, [3] = row.hero, [2] = row.rare };
			byRarity[1] = Math.Max(0, row.cookie_count - row.legend - row.hero - row.rare);
			var counts = new Dictionary<int, int>();
			foreach (var kv in byRarity)
			{
				var pool = m_Tables.CookieRarity.Where(c => c.Value == kv.Key && m_Tables.CookieGrade[c.Key] <= Math.Max(grade, 1)).Select(c => c.Key).ToList();
				if (pool.Count == 0) pool = m_Tables.CookieRarity.Where(c => c.Value <= kv.Key).Select(c => c.Key).ToList();
				if (pool.Count == 0) continue;
				for (int i = 0; i < kv.Value; i++)
				{
					int id = pool[m_Store.RandomInt(0, pool.Count - 1)];
					counts[id] = (counts.TryGetValue(id, out int n) ? n : 0) + 1;
				}
			}
			foreach (var kv in counts) goods.Add(new Goods(Cost.COOKIE, kv.Key, kv.Value));
			return goods;
		}

		void Give(Account a, IEnumerable<Goods> goods)
		{
			foreach (var g in goods) a.AddGoods(g, m_Tables);
		}

		static void Pay(Account a, int cost_type, int price)
		{
			if (price <= 0) return;
			if (cost_type == Cost.GOLD)
			{
				if (a.gold < price) throw new ApiError(Err.GOLD_ERROR);
				a.gold -= price;
			}
			else if (cost_type == Cost.JEWEL)
			{
				if (a.jewel < price) throw new ApiError(Err.JEWEL_ERROR);
				a.jewel -= price;
			}
		}
	}
}
