/*
 * Loads the game's static JSON tables into dictionaries held by this singleton, answers lookups on
 * them, and wraps PlayerPrefs in typed Save and Load overloads. SetData is the main entry. It
 * reads shop config, static data, shop rows and league rules from the node it is given. If a
 * "static" text bundle loads, it then builds every remaining table from that bundle instead.
 * Language strings and fonts come from OnBaseLanguageLoaded, event panels from SetEventInfo, and
 * store prices from SetPaymentShopInfo, which must run before SetData for shop rows to receive
 * them. Each loader replaces its dictionary, and the Get methods dereference those dictionaries,
 * so each needs its loader to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;

// 각종 데이타 초기화를 담당한다.
class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// Bundle rows keyed by id, filled only by SetBundleInfo; stays null until that runs.
    /// </summary>
    Dictionary<int, BundleInfo> m_dicBundleInfo = null;
	Dictionary<int, BallInfo> m_dicBallInfo = null;
	Dictionary<int, wallinfo> m_dicWallInfo = null;
	/// <summary>
	/// A single row taken from the first element of cookie_damage_info; while it is null,
	/// GetDamageInfo passes values through unchanged.
	/// </summary>
	CookieDamageInfo m_CookieDamage = null;
	/// <summary>
	/// Two-level index from cookie id, then level, to the row for that pair, so one id can hold one
	/// row per level.
	/// </summary>
	Dictionary<ushort, Dictionary<int, CookieInfo>> m_dicCookieInfo = null;
	/// <summary>
	/// Indexed by rarity, then level; GetCookieMaxLevel counts the inner dictionary for a rarity.
	/// </summary>
	Dictionary<int, Dictionary<int, cookie_levelupinfo>> m_dicCookieLeveLUPInfo = null;
	Dictionary<int, shopinfo> m_dicShopInfo = null;
	// skill_info table 은 유저 관련 데이타는 자연스럽게 accountmanager 에 표현 되므로 별도의 캐시는 관리 하지 않는다.
	Dictionary<int, skillinfo> m_dicSkillInfo = null;
	Dictionary<int, skillstartinfo> m_dicSkillStartInfo = null;
	Dictionary<int, skilltargetinfo> m_dicSkillTargetInfo = null;
	Dictionary<int, skillefficacyFuncinfo> m_dicSkillEfficacyFuncInfo = null;
	Dictionary<int, skillefficacyinfo> m_dicSkillEfficacyInfo = null;

	Dictionary<int, deck_formationinfo> m_dicDeckFormationInfo = null;

	Dictionary<int, league_grade_info> m_dicLeagueInfo = null;
    Dictionary<int, league_rule> m_dicLeagueRule = null;

	Dictionary<int, oveninfo> m_dicOvenInfo = null;
    /// <summary>
    /// Second index over the oven rows, from oven type, then league grade, to an oven id that is
    /// resolved through m_dicOvenInfo.
    /// </summary>
    Dictionary<OvenType, Dictionary<int, int>> m_dicOvenTypeID = null;

	Dictionary<int, player_levelupinfo> m_dicPlayerLeveLUPInfo= null;
	/// <summary>
	/// Set in SetPlayerLeveLUPInfo to one more than the highest level seen; it is only ever raised,
	/// so reloading a table with fewer levels keeps the old value.
	/// </summary>
	public int m_MaxPlayerLevel = 0;

	Dictionary<int, missionInfo> m_DicMissionInfo = null;

    /// <summary>
    /// Holds at most four panels from SetEventInfo; m_EventItem holds the item list for each panel
    /// at the same index.
    /// </summary>
    public List<EventTab> m_EventPanel = null;
    public List<EventItem_Data>[] m_EventItem = null;

    /// <summary>
    /// Maps the mission number to the android_id string from the mission_id table.
    /// </summary>
    Dictionary<int, string> m_DicMissionKeyOuterSystem = null;

	/// <summary>
	/// Created once and kept across SetLanguageData calls, so a reload overwrites matching keys and
	/// keeps keys the new file lacks.
	/// </summary>
	Dictionary<string, string> m_DicLanguage = null;
    /// <summary>
    /// Set by SetAttendEvent from the last attendance row's window, compared with
    /// AccountManager.server_time.
    /// </summary>
    public bool m_ExistAttendEvent = false;
    public bool m_IsGetAttendEvent;
    public bool m_IsAttendEvent = false;
    public string m_AttendStartDate;
    public string m_AttendEndDate;
    public Dictionary<int, AttendEvent> m_DicAttendEvent = null;

    /// <summary>
    /// Null when no season block was read or when its end date has already passed locally;
    /// otherwise it holds the parsed end_date.
    /// </summary>
    public DateTime?  m_SeasonRwardEndDate = null;
    public List<SeasonReward> m_ListSeasonReward = null;

    public Dictionary<uint, string> m_DicMedalName = null;

    /// <summary>
    /// These static dictionaries belong to the type rather than to the singleton instance, so their
    /// contents outlive any one instance.
    /// </summary>
    public static Dictionary<string, TextAsset> m_TextDic = new Dictionary<string, TextAsset>();
    public static Dictionary<string, string> m_AtlasDic = new Dictionary<string, string>();
    public static Dictionary<RESOURCETYPE, Dictionary<string, AssetBundle>> m_IndexingBundleDic = new Dictionary<RESOURCETYPE, Dictionary<string, AssetBundle>>();

	/// <summary>
	/// Maps a language code to the font name for each FontType; filled by SetFontFontNameData.
	/// </summary>
	Dictionary<string, Dictionary<FontType, string>> m_DicFontName = null;

	// 초보 가이드 입니다.
	List<TutorialInfo> m_TutorialList = null;

	/// <summary>
	/// Read by GetBundleVersion, which lists every key with its int value.
	/// </summary>
	public static Dictionary<string, int> m_BundleVersion = new Dictionary<string, int>();

    /// <summary>
    /// Five zero-filled int arrays of lengths 2, 4, 3, 3 and 2, rebuilt by SetNewCount on every
    /// SetData.
    /// </summary>
    public List<int[]> m_NewCountList = null;

	/// <summary>
	/// Maps a threshold point value to a list that GetAILevelTable indexes with rarity - 1.
	/// </summary>
	public Dictionary<int, List<int>> m_AILevelTable = null;

	/// <summary>
	/// Maps league grade to a map from cookie rarity to max_count; m_RewardSupportCookie maps
	/// rarity to reward_gold.
	/// </summary>
	public Dictionary<int, Dictionary<int, int>> m_SupportCookie = null;
	public Dictionary<int, int> m_RewardSupportCookie = null;
	/// <summary>
	/// Placeholders created in SetClubData, one for each unit of StaticData.club_max_show_count.
	/// </summary>
	public List<ClubItemInfo> m_ClubList = null;
	public bool m_ExistClubList = false;
	public string[] m_CountryList = null;


	#region getter,setter
	public Dictionary<int, BundleInfo> Bundlenfo
	{get{ return m_dicBundleInfo; }}

	public Dictionary<int, BallInfo> BallInfo
	{get{ return m_dicBallInfo; }}

	public Dictionary<int, wallinfo> wallInfo
	{get{ return m_dicWallInfo; }}

	public Dictionary<ushort, Dictionary<int, CookieInfo>> CookieInfo
	{get{ return m_dicCookieInfo; }}

    public Dictionary<int, Dictionary<int, cookie_levelupinfo>> CookieLeveLUPInfo
	{get{ return m_dicCookieLeveLUPInfo; }}

	public Dictionary<int, shopinfo> ShopInfo
	{get{ return m_dicShopInfo; }}
	// skill_info table 은 유저 관련 데이타는 자연스럽게 accountmanager 에 표현 되므로 별도의 캐시는 관리 하지 않는다.
	public Dictionary<int, skillinfo> SkillInfo
	{get{ return m_dicSkillInfo; }}

	public Dictionary<int, skillstartinfo> SkillStartInfo
	{get{ return m_dicSkillStartInfo; }}

	public Dictionary<int, skilltargetinfo> SkillTargetInfo
	{get{ return m_dicSkillTargetInfo; }}

	public Dictionary<int, skillefficacyFuncinfo> SkillEfficacyFuncInfo
	{get{ return m_dicSkillEfficacyFuncInfo; }}

	public Dictionary<int, skillefficacyinfo> SkillEfficacyInfo
	{get{ return m_dicSkillEfficacyInfo; }}



	public Dictionary<int, deck_formationinfo> DeckFormationInfo
	{get{ return m_dicDeckFormationInfo; }}

	public Dictionary<int, league_grade_info> LeagueInfo
	{get{ return m_dicLeagueInfo; }}

    public Dictionary<int, league_rule> LeagueRule
    { get { return m_dicLeagueRule; } }

	public Dictionary<int, oveninfo> OvenInfo
	{get{ return m_dicOvenInfo; }}

	public Dictionary<int, player_levelupinfo> PlayerLeveLUPInfo
	{get{ return m_dicPlayerLeveLUPInfo; }}

	public Dictionary<int, missionInfo> MissionInfo
	{get{ return m_DicMissionInfo; }}

    public Dictionary<int, string> MissionKeyOuterSystem
    {get{ return m_DicMissionKeyOuterSystem; }}


	public List<TutorialInfo> TutorialList
	{get{ return m_TutorialList;}}

	#endregion

	/// <summary>
	/// Only the column for the language code current at load time is stored, so GetLanguage needs
	/// this rerun after LanguageCode changes; GetFontName reads the code on every call.
	/// </summary>
	public void OnBaseLanguageLoaded()
	{
		SetLanguageData ();
		SetFontFontNameData ();
	}

	public void SetLanguageData()
	{
		if (m_DicLanguage == null)
		{
			m_DicLanguage = new Dictionary<string, string> ();
		}

		// The bundle copy wins; the copy under Resources is read only when the bundle gives
		// nothing.
		TextAsset text = SingletonObject<ResourceManager>.Instance.LoadTextDataFromBundle("language");

		if (text == null)
		{
			text = SingletonObject<ResourceManager>.Instance.LoadTextDataFromResources ("language");
		}

		if (text != null)
		{
			SimpleJSON.JSONNode AllData = SimpleJSON.JSONNode.Parse(text.text);

			if (AllData != null)
			{
				// For each row, only the property whose name equals the current language code is
				// kept, so each row needs one property per supported code.
				string sysLang = SingletonObject<SystemManager>.Instance.LanguageCode;

				JSONNode info = AllData ["language_info"];
                for (int i = 0; i < info.Count; ++i)
                {
                    var node = info [i];
					// 언어 정보임.
					string stringKey = node["string_key"].Value;
					string txtStr = node[sysLang].Value;


					// A false result takes the indexer, which overwrites; a true result takes Add,
					// which throws if the key exists, so the check must return true only for
					// absent keys. Either way a repeated key ends with its last value.
					if(Utility.CheckDictionary(stringKey, m_DicLanguage) == false)
					{
					    m_DicLanguage[stringKey] = txtStr;
					}
					else
					{
						m_DicLanguage.Add(stringKey, txtStr);
					}
				}
			}
		}
	}

    /// <summary>
    /// Reads its own event text bundle, independent of the node passed to SetData; each of the two
    /// sections is skipped when its lookup gives null.
    /// </summary>
    public void SetEventData()
    {
        TextAsset text = SingletonObject<ResourceManager>.Instance.LoadTextDataFromBundle("event");
        if (text == null)
        {
            Debug.LogError("번들 event Data가 없습니다.");
            return;
        }

        SimpleJSON.JSONNode AllData = SimpleJSON.JSONNode.Parse(text.text);
        if (AllData == null)
        {
            Debug.LogError("번들 event Data Parse 실패");
            return;
        }

        if (AllData["attend"] != null)
        {
            SetAttendEvent(AllData["attend"]);
        }

        if (AllData["season"] != null)
        {
            SetSeasonReward(AllData["season"]);
        }
    }

    /// <summary>
    /// Rows are keyed by their order field, and Dictionary.Add throws on a repeated order value.
    /// After the loop, info is the last row read, and only its dates decide the active flag and the
    /// display strings.
    /// </summary>
    private void SetAttendEvent(SimpleJSON.JSONNode node)
    {
        m_DicAttendEvent = new Dictionary<int, AttendEvent>();
        AttendEvent info = null;
        for (int i = 0; i < node.Count; ++i)
        {
            info = new AttendEvent(node[i]);
            m_DicAttendEvent.Add(info.order, info);
        }

        // With no rows, info stays null, so m_ExistAttendEvent and the two date strings keep
        // whatever earlier calls left.
        if(info != null)
        {
            // 출석 이벤트 기간
            if (AccountManager.server_time < info.start_date || info.end_date < AccountManager.server_time)
            {
                // Reached only when server_time is before start_date or after end_date, so both
                // ends of the window count as active.
                m_ExistAttendEvent = false;
            }
            else
            {
                m_ExistAttendEvent = true;
            }
        }

        if (info != null)
        {
            // The local date is written as month/day/year in the invariant culture; the three parts
            // are reordered into year-month-day.
            var startTime = Utility.GetSplit(info.start_date.ToLocalTime().ToString("M/d/yyyy", CultureInfo.InvariantCulture), '/');
            // Month and day are not zero-padded because of the M and d format; for example, month
            // 3 and day 7 of year yyyy become yyyy-3-7, followed by the current culture's long
            // time string.
            m_AttendStartDate = string.Format("{0}-{1}-{2} {3}", startTime[2], startTime[0], startTime[1], info.start_date.ToLocalTime().ToLongTimeString());
            var endTime = Utility.GetSplit(info.end_date.ToLocalTime().ToString("M/d/yyyy", CultureInfo.InvariantCulture), '/');
            m_AttendEndDate = string.Format("{0}-{1}-{2} {3}", endTime[2], endTime[0], endTime[1], info.end_date.ToLocalTime().ToLongTimeString());
        }
    }

    /// <summary>
    /// The list is cleared first, so a missing or expired season leaves it empty rather than
    /// holding old rewards.
    /// </summary>
    private void SetSeasonReward(SimpleJSON.JSONNode node)
    {
        m_ListSeasonReward = new List<SeasonReward>();
        if(node == null)
        {
            m_SeasonRwardEndDate = null;
            return;
        }

        JSONClass rewards = node["reward"].AsObject;
        JSONNode endtime = node["date"];
        // The end date is converted with ToLocalTime and compared with DateTime.Now, so an end at
        // or before the local current time drops the whole season.
        m_SeasonRwardEndDate = endtime["end_date"].AsDateTime;
        if(m_SeasonRwardEndDate.Value.ToLocalTime() <= DateTime.Now)
        {
            m_SeasonRwardEndDate = null;
            return;
        }
        

        // Keys are walked with an enumerator while values are fetched by position i, so each value
        // pairs with its key only if the object yields keys in the same order as its positions.
        var it = rewards.Keys.GetEnumerator();
        for (int i = 0; it.MoveNext() && i < rewards.Count; ++i)
        {
            string key = it.Current;
            SeasonReward info;
            // Each key must split on '_' into two integer parts; for example, key 1_10 gives
            // SeasonReward(1, 10, value), and int.Parse throws on a part that is not a number.
            string[] split = Utility.GetSplit(key, '_');
            info = new SeasonReward(int.Parse(split[0]), int.Parse(split[1]), rewards[i]);
            m_ListSeasonReward.Add(info);
        }
    }

	/// <summary>
	/// The three arrays are parallel: entry i of defaultFont and defaultGlobalFont belongs to
	/// language code i of defaultKey, so adding a code needs an entry in each array.
	/// </summary>
	public void SetFontFontNameData()
	{
		m_DicFontName = new Dictionary<string, Dictionary<FontType, string>> ();

		string[] defaultKey = new string[]{
			"US", "CNS", "CNT", "JP", "PT", "RS", "KR", "SP" // MultiLanguageSetter.PushFontName 함수
		};

		string[] defaultFont = new string[]
		{
			"HelveticaRdBlk_font", "Arial", "Arial", "Arial", "Arial", "Arial", "NANUMGOTHICEXTRABOLD_font", "HelveticaRdBlk_font"
		};

		string[] defaultGlobalFont = new string[]
		{
			"HelveticaRdBlk_font", "SourceHanSansCN-Regular", "SourceHanSansCN-Regular", "HelveticaRdBlk_font", "HelveticaRdBlk_font", "HelveticaRdBlk_font","HelveticaRdBlk_font", "HelveticaRdBlk_font"
		};

		for (int i = 0; i < defaultKey.Length; ++i)
		{
			m_DicFontName.Add (defaultKey [i], new Dictionary<FontType, string> ());
			Dictionary<FontType, string> fontNameDic = m_DicFontName [defaultKey[i]];
			// Only Normal and Global vary by language; the four special fonts are the same for
			// every code.
			fontNameDic.Add (FontType.HelveticaRdBlk, "HelveticaRdBlk_font");
			fontNameDic.Add (FontType.Gold, "gold_font");
			fontNameDic.Add (FontType.Jewel, "jewel_font");
			fontNameDic.Add (FontType.Score, "score_font");
			fontNameDic.Add (FontType.Normal, defaultFont[i]);
			fontNameDic.Add (FontType.Global, defaultGlobalFont[i]);
		}
	}

	//번들 인포
	public void SetBundleInfo(SimpleJSON.JSONNode node)
	{
		// A null node leaves any earlier bundle table in place; otherwise the table is rebuilt and
		// each row is added only when CheckDictionary returns true for its id.
		if( node == null)
			return;

		m_dicBundleInfo = new Dictionary<int, BundleInfo>();

		for (int i = 0 ; i < node.Count; i++)
		{  
			SimpleJSON.JSONNode data = node[i];
			BundleInfo info = new BundleInfo(data);
			if (Utility.CheckDictionary(info.id, m_dicBundleInfo))
			{
				m_dicBundleInfo.Add(info.id, info);
			}
		}   
	}

	//전체 data 조각
	public void SetData(SimpleJSON.JSONNode node)
	{
		// Shop config and static data are read from the server node before anything else, so
		// StaticData is already set when SetClubData later reads club_max_show_count.
		StaticData.SetShopStaticData (node ["shop_config"][0]["Data"]);
		StaticData.SetStaticData (node ["static_data"]);

		// Shop rows and league rules always come from the node passed in, and payment shop rows
		// pick up prices only if SetPaymentShopInfo ran before this call.
		SetShopInfo (node);
		SetLeagueRule (node);

		// When a static text bundle loads, node is replaced by its parsed content, and every table
		// from here on is built from that local data instead of the passed node.
		TextAsset text = SingletonObject<ResourceManager>.Instance.LoadTextDataFromBundle ("static");
		if (text != null)
		{
			Debug.Log ("loading local game data");
			node = SimpleJSON.JSONNode.Parse (text.text);
		}
        // SetNewCount, SetClubData and SetCountry take no node; each of the other calls reads its
        // own named section.
        SetEventData();
        SetMedalData(node);
		SetCookieLeveLUPInfo (node);
		SetAILevelTable (node);
		SetClubLeagueSupportCookie (node);
		SetNewCount ();
		SetClubData ();
		SetCountry ();
		SetMissionKey (node);
		SetPlayerLeveLUPInfo (node);
		SetDeckFormationinfo (node);
		SetLeagueInfo (node);
		SetOvenInfo (node);
		SetWallInfo (node);
		SetBallInfo (node);
		SetCookieDamageInfo (node);
		SetCookieInfo (node);		
		SetSkillInfo (node);
		SetSkillStartInfo (node);
		SetSkillTargetInfo (node);
		SetSkillEfficacyFuncInfo (node);
		SetSkillEfficacyInfo (node);
		SetMissionInfo (node);
		SetTutorialInfo (node);
	}

	void SetBallInfo(SimpleJSON.JSONNode node)
	{
		// Pattern shared by the table loaders below: the dictionary is replaced, then each row
		// becomes an info object that is added only when CheckDictionary returns true for its key,
		// so the table reflects this call alone.
		SimpleJSON.JSONNode jData = node["ballinfo"];
		m_dicBallInfo = new Dictionary<int, BallInfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			BallInfo info = new BallInfo(data);
			if (Utility.CheckDictionary(info.id, m_dicBallInfo))
			{
				m_dicBallInfo.Add(info.id, info);
			}
		}   
	}

	void SetWallInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["wallinfo"];
		m_dicWallInfo = new Dictionary<int, wallinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			wallinfo info = new wallinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicWallInfo))
			{
				m_dicWallInfo.Add(info.id, info);
			}
		}   
	}

	void SetCookieDamageInfo(SimpleJSON.JSONNode node)
	{
		// Only the first row is used; any further rows in the section are ignored.
		SimpleJSON.JSONNode jData = node["cookie_damage_info"];
		SimpleJSON.JSONNode data = jData[0];
		m_CookieDamage = new CookieDamageInfo(data);
	}

	void SetCookieInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["cookieinfo"];
		m_dicCookieInfo = new Dictionary<ushort, Dictionary<int, CookieInfo>>();

		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			CookieInfo info = new CookieInfo(data);
			// A cookie id gets its inner dictionary the first time it appears, and later rows with
			// the same id add further levels to it.
			if (Utility.CheckDictionary(info.id, m_dicCookieInfo))
			{
				m_dicCookieInfo.Add(info.id, new Dictionary<int, CookieInfo>());
			}

			if (Utility.CheckDictionary(info.level, m_dicCookieInfo[info.id]))
			{
				m_dicCookieInfo[info.id].Add(info.level, info);
			}
		}   
	}

    /// <summary>
    /// Replaces all stored prices, keeping productId and price as the strings given; Dictionary.Add
    /// throws on a repeated productId.
    /// </summary>
    public void SetPaymentShopInfo(SimpleJSON.JSONNode node)
    {
        m_idPrice = new Dictionary<string, string>();
        for (int i = 0; i < node.Count; i++)
        { 
            var productInfo = node [i];
            m_idPrice.Add(productInfo["productId"].Value, productInfo["price"].Value);
            Debug.LogFormat ("DataManager::SetPaymentShopinfo@ productid {0} price {2} length {1}", productInfo ["productId"].Value, productInfo ["price"].Value, productInfo ["productId"].Value.Length);
        }
    }


    /// <summary>
    /// Adds one price and creates the dictionary when needed; unlike the node overload, it keeps
    /// earlier entries, and a repeated id throws.
    /// </summary>
    public void SetPaymentShopInfo(string id, string price)
    {
        if (m_idPrice == null)
        {
            m_idPrice = new Dictionary<string, string>();
        }
        m_idPrice.Add(id, price);
    }

	void SetShopInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["shopinfo"];
		m_dicShopInfo = new Dictionary<int, shopinfo>();

		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			shopinfo info = shopinfo.CreateShopinfo(data);
            // Payment rows take their sell price from m_idPrice, which SetPaymentShopInfo fills;
            // rows whose productId has no stored price are left as created.
            if (info is PaymenetShopinfo)
            {
                // we need to set product's price with datas what we got from store 
                PaymenetShopinfo productInfo = info as PaymenetShopinfo;
                if (!Utility.CheckDictionary(productInfo.productId, m_idPrice))
                // if key is exist, set price
                {
                    productInfo.SetSellPrice (m_idPrice[productInfo.productId]);
                }
            }

			if (Utility.CheckDictionary(info.id, m_dicShopInfo))
			{
				m_dicShopInfo.Add(info.id, info);
			}
		}   
	}

	void SetSkillInfo(SimpleJSON.JSONNode node)
	{
		// The skill tables below follow the same replace-and-add pattern, each keyed by the row's
		// id.
		SimpleJSON.JSONNode jData = node["skillinfo"];
		m_dicSkillInfo = new Dictionary<int, skillinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			skillinfo info = new skillinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicSkillInfo))
			{
				m_dicSkillInfo.Add(info.id, info);
			}
		}   
	}

	void SetSkillStartInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["skill_startinfo"];
		m_dicSkillStartInfo = new Dictionary<int, skillstartinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			skillstartinfo info = new skillstartinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicSkillStartInfo))
			{
				m_dicSkillStartInfo.Add(info.id, info);
			}
		}   
	}

	void SetSkillTargetInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["skill_targetinfo"];
		m_dicSkillTargetInfo = new Dictionary<int, skilltargetinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			skilltargetinfo info = new skilltargetinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicSkillTargetInfo))
			{
				m_dicSkillTargetInfo.Add(info.id, info);
			}
		}   
	}

	void SetSkillEfficacyFuncInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["skill_efficacy_func_info"];
		m_dicSkillEfficacyFuncInfo = new Dictionary<int, skillefficacyFuncinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			skillefficacyFuncinfo info = new skillefficacyFuncinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicSkillEfficacyFuncInfo))   
			{
				m_dicSkillEfficacyFuncInfo.Add(info.id, info);
			}
		}   
	}

	void SetSkillEfficacyInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["skill_efficacyinfo"];
		m_dicSkillEfficacyInfo = new Dictionary<int, skillefficacyinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			skillefficacyinfo info = new skillefficacyinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicSkillEfficacyInfo))
			{
				m_dicSkillEfficacyInfo.Add(info.id, info);
			}
		}   
	}

	void SetCookieLeveLUPInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["cookie_levelupinfo"];
		m_dicCookieLeveLUPInfo = new Dictionary<int, Dictionary<int, cookie_levelupinfo>>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			cookie_levelupinfo info = new cookie_levelupinfo(data);
			// Rows are grouped first by rarity and then by level, so the same level number can
			// appear once under each rarity.
			if (Utility.CheckDictionary(info.rarity, m_dicCookieLeveLUPInfo))
			{
				m_dicCookieLeveLUPInfo.Add(info.rarity, new Dictionary<int, cookie_levelupinfo>());
			}
			if (Utility.CheckDictionary(info.level, m_dicCookieLeveLUPInfo[info.rarity]))
			{
				m_dicCookieLeveLUPInfo[info.rarity].Add(info.level, info);
			}
		}   
	}

	void SetDeckFormationinfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["deck_formationinfo"];
		m_dicDeckFormationInfo = new Dictionary<int, deck_formationinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			deck_formationinfo info = new deck_formationinfo(data);
			if (Utility.CheckDictionary(info.id, m_dicDeckFormationInfo))
			{
				m_dicDeckFormationInfo.Add(info.id, info);
			}
		}   
	}

	void SetLeagueInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["leagueinfo"];
		m_dicLeagueInfo = new Dictionary<int, league_grade_info>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			league_grade_info info = new league_grade_info(data);
			if (Utility.CheckDictionary(info.grade, m_dicLeagueInfo))
			{
				m_dicLeagueInfo.Add((int)info.grade, info);
			}
		}   
	}

	void SetLeagueRule(SimpleJSON.JSONNode node)
	{
		// Read from the multiplayer_rule section of the server node; GetLeagueRuleData falls back
		// to grade 0 from this table.
		SimpleJSON.JSONNode jData = node["multiplayer_rule"];
		m_dicLeagueRule = new Dictionary<int, league_rule>();
		for (int i = 0; i < jData.Count; i++)
		{
			SimpleJSON.JSONNode data = jData[i];
			league_rule info = new league_rule(data);
			if (Utility.CheckDictionary(info.league_grade, m_dicLeagueRule))
			{
				m_dicLeagueRule.Add(info.league_grade, info);
			}
		}
	}

	void SetOvenInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["oveninfo"];
		m_dicOvenInfo = new Dictionary<int, oveninfo>();
		// Both oven indexes are replaced in the same call, so the ids in the type-and-grade index
		// come from the same rows as m_dicOvenInfo.
		m_dicOvenTypeID = new Dictionary<OvenType, Dictionary<int, int>>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			oveninfo info = new oveninfo(data);
			if (Utility.CheckDictionary(info.id, m_dicOvenInfo))
			{
				m_dicOvenInfo.Add(info.id, info);
			}

			if (Utility.CheckDictionary(info.type, m_dicOvenTypeID))
			{
				m_dicOvenTypeID.Add(info.type, new Dictionary<int, int>());
			}

			if (Utility.CheckDictionary(info.league_grade, m_dicOvenTypeID [info.type]))
			{
				m_dicOvenTypeID[info.type].Add(info.league_grade, info.id);
			}
		}
	}

	void SetPlayerLeveLUPInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["player_levelupinfo"];
		m_dicPlayerLeveLUPInfo = new Dictionary<int, player_levelupinfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			player_levelupinfo info = new player_levelupinfo(data);
			if (Utility.CheckDictionary(info.level, m_dicPlayerLeveLUPInfo))
			{
				m_dicPlayerLeveLUPInfo.Add(info.level, info);
			}

			// m_MaxPlayerLevel = 최대 레벨이 아니라 레벨 갯수.
			if (m_MaxPlayerLevel < info.level + 1)
			{
				// For example, rows with levels 1 to 30 leave the field at 31, whatever order the
				// rows arrive in.
				m_MaxPlayerLevel = info.level + 1;
			}
		}   
	}

	void SetMissionInfo(SimpleJSON.JSONNode node)
	{
		SimpleJSON.JSONNode jData = node["mission_info"];
		m_DicMissionInfo = new Dictionary<int, missionInfo>();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			missionInfo info = new missionInfo(data);
			if (Utility.CheckDictionary(info.id, m_DicMissionInfo))
			{
				m_DicMissionInfo.Add(info.id, info);
			}
		}   
	}

	public void SetTutorialInfo(SimpleJSON.JSONNode node)
	{
		// Duplicates are skipped with List.Contains, which compares through TutorialInfo's Equals;
		// the list keeps the JSON order.
		SimpleJSON.JSONNode jData = node["tutorial_info"];
		m_TutorialList = new List<TutorialInfo> ();
		for (int i = 0 ; i < jData.Count; i++)
		{  
			SimpleJSON.JSONNode data = jData[i];
			TutorialInfo info = TutorialInfo.NewTutorialInfo(data);
			if (m_TutorialList.Contains (info) == false)
			{
				m_TutorialList.Add (info);
			}
		}
	}

	public void SetMissionKey(SimpleJSON.JSONNode node)
	{
		m_DicMissionKeyOuterSystem = new Dictionary<int, string> ();
		JSONNode mission_id = node ["mission_id"];
		
		for (int i = 0; i < mission_id.Count; ++i)
		{
			// Dictionary.Add throws when two rows share the same no value.
			m_DicMissionKeyOuterSystem.Add (mission_id[i]["no"].AsInt,  mission_id[i]["android_id"].Value);
		}
	}

    public void SetEventInfo(SimpleJSON.JSONNode node)
    {
        m_EventPanel = new List<EventTab>();
        // Exactly four item lists are created even when fewer panels arrive, so m_EventItem[i] is
        // never null for i below 4.
        m_EventItem = new List<EventItem_Data>[4];
        for (int i = 0; i < 4; i++)
        {
            m_EventItem[i] = new List<EventItem_Data>();
        }

        for (int i = 0; i < node.Count; ++i)
        {
            JSONNode panel = node[i]["panel"];
            int count = node[i]["item"].Count;
            // Panels after the fourth are ignored, matching the four item lists.
            if (i >= 4)
            {
                break;
            }
            EventTab eventTab = new EventTab();
            eventTab.SetInfo(i, panel);
            eventTab.m_MaxItemCount = count;
            m_EventPanel.Add(eventTab);
            for (int j=0; j< node[i]["item"].Count; j++)
            {
                // Each item whose status is 1 reports one increment through StadiumPanel before it
                // is stored.
                if (node[i]["item"][j]["status"].AsInt == 1)
                {
                    StadiumPanel.IncrementNewCountCommand(1, 1);
                }
                m_EventItem[i].Add(new EventItem_Data(j, node[i]["item"][j]));
            }
        }
    }

    private void SetNewCount()
    {
        // Rebuilt on every SetData, so counts from earlier loads are lost.
        m_NewCountList = new List<int[]>();
        m_NewCountList.Add(new int[2]);
        m_NewCountList.Add(new int[4]);
        m_NewCountList.Add(new int[3]);
        m_NewCountList.Add(new int[3]);
        m_NewCountList.Add(new int[2]);
    }

	private void SetClubData()
	{
		m_ClubList = new List<ClubItemInfo> ();
		// The count comes from StaticData, which is set earlier in SetData; ResetClubList relies
		// on these entries existing.
		for (int i = 0; i < StaticData.club_max_show_count; ++i)
		{
			m_ClubList.Add (new ClubItemInfo ());
		}
	}

    private void SetMedalData(SimpleJSON.JSONNode node)
    {
        m_DicMedalName = new Dictionary<uint, string>();

        // With no season_medal section, the medal table stays empty; a repeated medal_id makes
        // Dictionary.Add throw.
        JSONNode medals = node["season_medal"];
        if (medals == null)
            return;

        for (int i = 0; i < medals.Count; ++i)
        {
            m_DicMedalName.Add(medals[i]["medal_id"].Asuint, medals[i]["medal_name"].Value);
        }
    }

	private void SetAILevelTable(SimpleJSON.JSONNode node)
	{
		m_AILevelTable = new Dictionary<int, List<int>> ();
        JSONNode jNode = node["cookie_ai_level_table"];
		// Without a cookie_ai_level_table section, six thresholds are used, each mapping rarities
		// 1 to 4 to the value 1.
		if (jNode == null)
		{
			m_AILevelTable.Add (200, new List<int> ());
			m_AILevelTable.Add (600, new List<int> ());
			m_AILevelTable.Add (1100, new List<int> ());
			m_AILevelTable.Add (1700, new List<int> ());
			m_AILevelTable.Add (2400, new List<int> ());
			m_AILevelTable.Add (3200, new List<int> ());

			foreach (var iter in m_AILevelTable)
			{
				for (int i = 0; i < 4; ++i)
				{
					iter.Value.Add (1);
				}
			}
			return;
		}

		for (int i = 0; i < jNode.Count; ++i)
		{
			// In each row, the first child is the threshold key and the remaining children are the
			// per-rarity values in order; a repeated threshold makes Add throw.
			List<JSONNode> childs = jNode [i].Childs.ToList();
			m_AILevelTable.Add (childs[0].AsInt, new List<int> ());
			for (int j = 1; j < childs.Count; ++j)
			{
				m_AILevelTable[childs[0].AsInt].Add(childs[j].AsInt);
			}	
		}
	}

	private void SetClubLeagueSupportCookie(SimpleJSON.JSONNode node)
	{
		m_SupportCookie = new Dictionary<int, Dictionary<int, int>> ();
		m_RewardSupportCookie = new Dictionary<int, int> ();

		JSONNode jNode = node ["league_support_cookie"];
		if (jNode == null)
		{
			return;
		}

		int league_grade = 0;
		Dictionary<int, int> cookie = null;
		// Rows are grouped by league_grade. A rarity repeated within one grade makes cookie.Add
		// throw, while reward_gold is taken only from the first row for each rarity across all
		// grades.
		for (int i = 0; i < jNode.Count; ++i)
		{
			league_grade = jNode [i] ["league_grade"].AsInt;

			if (m_SupportCookie.TryGetValue (league_grade, out cookie) == false)
			{
				cookie = new Dictionary<int, int> ();
				m_SupportCookie.Add (league_grade, cookie);
			}

			cookie.Add (jNode[i]["cookie_rarity"].AsInt, jNode[i]["max_count"].AsInt);

			if (m_RewardSupportCookie.ContainsKey (jNode[i]["cookie_rarity"].AsInt) == false)
			{
				m_RewardSupportCookie.Add (jNode[i]["cookie_rarity"].AsInt, jNode[i]["reward_gold"].AsInt);
			}
		}

	}

	private void SetCountry()
	{
		m_CountryList = new string[] {
			"AR",
 			"AU",
			"BR",
			"CA",
			"CN",
			"CO",
			"CZ",
			"DE",
			"DK",
			"ES",
			"FR",
			"GB",
			"ID",
			"IN",
			"IQ",
			"IR",
			"IT",
			"JP",
			"KR",
			"MX",
			"NG",
			"NL",
			"PT",
			"RU",
			"SA",
			"TR",
			"US",
			"WD",
			"ZA"
		}; 
	}

	/// <summary>
	/// Needs SetClubData to have run. It clears each placeholder by passing null instead of
	/// removing it, so the count stays at club_max_show_count.
	/// </summary>
	public void ResetClubList()
	{
		for (int i = 0; i < m_ClubList.Count; ++i)
		{
			m_ClubList [i].SetInfo (null);
		}
	}
	#region public function
	public BallInfo GetBallData(int id)
	{
		BallInfo info = null;
		// Returns null for an unknown id; like the other getters here, it needs SetData to have
		// built the table first.
		m_dicBallInfo.TryGetValue(id, out info);
		return info;
	}

	public wallinfo GetWallData(int id)
	{
		wallinfo info = null;
		m_dicWallInfo.TryGetValue(id, out info);
		return info;
	}


	/// <summary>
	/// Returns cur_per unchanged when no damage row is loaded, for the shooter, or when cur_per
	/// lies in [min, max); otherwise it returns return_percent. For example, with min 0.2 and max
	/// 0.8, a non-shooter at 0.5 keeps 0.5, while one at 0.8 or 0.9 gets return_percent.
	/// </summary>
	public float GetDamageInfo(
		float cur_per,
		bool isShooter)
	{
		float r = (float)cur_per;
		
		if (m_CookieDamage == null)
			return r;
		
		if (isShooter == true)
			return r;
		
		if (m_CookieDamage.min <= cur_per && cur_per < m_CookieDamage.max)
			return r;
		
		r = m_CookieDamage.return_percent;
		return r;
	}


	//외곽의 데이타가 로딩 된후에 캐릭터 정보가 호출 되므로 로컬에서 부를것.id
	public CookieInfo GetCookieData(ushort id, int level = 1)
	{
		Dictionary<int, CookieInfo> dicCookie = null;
		// An unknown id and an unknown level both give null; level defaults to 1 when the caller
		// omits it.
		if (m_dicCookieInfo.TryGetValue(id, out dicCookie) == false)
			return null;

		CookieInfo info = null;
		dicCookie.TryGetValue (level, out info);
		return info;
	}

	public cookie_levelupinfo GetCookieLevelData(int rarity, int level)
	{
		Dictionary<int, cookie_levelupinfo> levelup_Dic = null;
		if (m_dicCookieLeveLUPInfo.TryGetValue (rarity, out levelup_Dic) == false)
			return null;

		cookie_levelupinfo lup = null;
		levelup_Dic.TryGetValue (level, out lup);
		return lup;
	}

	/// <summary>
	/// Returns the number of level-up rows plus one, so 9 rows for a rarity give 10; an unknown
	/// rarity gives 0.
	/// </summary>
	public int GetCookieMaxLevel(int rarity)
	{
		Dictionary<int, cookie_levelupinfo> levelup_Dic = null;
		if (m_dicCookieLeveLUPInfo.TryGetValue (rarity, out levelup_Dic) == false)
			return 0;

        return(levelup_Dic.Count + 1);
	}

	/// <summary>
	/// Checks only that a level-up row exists for this rarity and level and that cookieCount
	/// reaches its count; for example, a count of 20 allows 20 or more.
	/// </summary>
	public bool CanUpgrade(int rarity, int level, int cookieCount)
	{
        
		cookie_levelupinfo lup = GetCookieLevelData (rarity, level);

		if (lup == null)
		{
			return false;
		}

		if (cookieCount < lup.count)
		{
			return false;
		}

		// 이 외에는 더 체크를 못함. 
		return true;
	}

	public shopinfo GetShopData(int shop_id)
	{
		shopinfo _info = null;
		m_dicShopInfo.TryGetValue (shop_id, out _info);
		return _info;
	}

	public List<shopinfo> GetShopGroupData(ShopGroup _group)
	{
		// Results follow the dictionary's enumeration order, not a sort by id; an empty list comes
		// back when no row matches.
		var result = m_dicShopInfo.Where (info => info.Value.group_type == _group).Select (info => info.Value);
		return result.ToList ();
	}

	public skillinfo GetSkillData(int skill_id)
	{
		skillinfo _info = null;
		m_dicSkillInfo.TryGetValue (skill_id, out _info);
		return _info;
	}
	
	public skillstartinfo GetSkillStartData(int id)
	{
		skillstartinfo _info = null;
		m_dicSkillStartInfo.TryGetValue (id, out _info);
		return _info;
	}
	
	public skilltargetinfo GetSkillTargetData(int id)
	{
		skilltargetinfo _info = null;
		m_dicSkillTargetInfo.TryGetValue (id, out _info);
		return _info;
	}

	public skillefficacyFuncinfo GetSkillEfficacyFuncData(int id)
	{
		skillefficacyFuncinfo _info = null;
		m_dicSkillEfficacyFuncInfo.TryGetValue (id, out _info);
		return _info;
	}
	
	public skillefficacyinfo GetSkillEfficacyData(int id)
	{
		skillefficacyinfo _info = null;
		m_dicSkillEfficacyInfo.TryGetValue (id, out _info);
		return _info;
	}
	
	// 외곽의 데이타가 로딩 된후에 캐릭터 정보가 호출 되므로 로컬에서 부를것.id
	public deck_formationinfo GetFormationData(int id)
	{
		deck_formationinfo info = null;
		m_dicDeckFormationInfo.TryGetValue (id, out info);
		return info;
	}

	public oveninfo GetOvenData(int id)
	{
		oveninfo info = null;
		m_dicOvenInfo.TryGetValue (id, out info);
		return info;
	}

	/// <summary>
	/// Two lookups: type and grade give an oven id, which is then read from the main oven table; a
	/// miss at either step returns null.
	/// </summary>
	public oveninfo GetOvenData(OvenType _type, int league_grade)
	{
		Dictionary<int, int> data = null;
		if (m_dicOvenTypeID.TryGetValue (_type, out data) == false)
		{
			return null;
		}

		int id = -1;
		bool res = data.TryGetValue (league_grade, out id);

		if (res == false)
		{
			return null;
		}

		return GetOvenData (id);
	}
	
	// 외곽의 데이타가 로딩 된후에 캐릭터 정보가 호출 되므로 로컬에서 부를것.id
	public player_levelupinfo GetPlayerLeveLData(int level)
	{
		player_levelupinfo lup = null;
		m_dicPlayerLeveLUPInfo.TryGetValue (level, out lup);
		return lup;
	}

    public league_rule GetLeagueRuleData(int grade)
    {
        league_rule rule = null;
        // An unknown grade falls back to the grade 0 rule, and null comes back only when that rule
        // is missing too.
        if( m_dicLeagueRule.TryGetValue (grade, out rule) == false)
		{
			// 아직 준비 되지 않은듯.
			m_dicLeagueRule.TryGetValue (0, out rule);
		}

        return rule;
    }

	public league_grade_info GetLeagueInfo(int league_grade)
	{
		league_grade_info league;
		m_dicLeagueInfo.TryGetValue (league_grade, out league);
		return league;
	}

	public string GetLanguage(string key)
	{
		string str = string.Empty;
		// Needs SetLanguageData to have run, since m_DicLanguage is created there; a missing key
		// returns the key itself, so the key is shown in place of the text.
		if (m_DicLanguage.TryGetValue (key, out str)) 
		{
			return str;
		}

		// 에러라면 어떻게 리턴하지  // 우선 들어온 키값을 보내보자
		return key;
	}

    /// <summary>
    /// 스트링 키에 값이 없으면 계속 검색하게 하지 않기 위해
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetLanguageText(string key)
    {
        // Unlike GetLanguage, a missing key returns null, which lets callers tell a missing entry
        // from real text.
        string str = string.Empty;
        if (m_DicLanguage.TryGetValue(key, out str))
        {
            return str;
        }
        return null;
    }

	public string GetFontName(FontType fontType)
	{
		var curLanguageCode = SingletonObject<SystemManager>.Instance.LanguageCode;

		// 현재 언어코드가 폰트를 못 찾은 것임.
		Dictionary<FontType, string> dicType = null;
		if (m_DicFontName.TryGetValue (curLanguageCode, out dicType) == false)
		{
			return null;
		}

		// An unknown fontType also returns null, because TryGetValue overwrites the empty initial
		// value with the default on a miss.
		string result = string.Empty;
		dicType.TryGetValue (fontType, out result);

		return result;
	}

    /// <summary>
    /// Returns the index of the first panel whose m_EventType equals need, or -1 when none does.
    /// </summary>
    public int GetEventType(int need)
    {
        int result = -1;
        for (int i = 0; i < m_EventPanel.Count; ++i)
        {
            if (m_EventPanel[i].m_EventType == need)
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Finds the first item with state 0 in the given panel and returns its position along with its
    /// event_idx and event_condition. All three are -1 when none is found or eventNum is not below
    /// the panel count. Only the upper bound is checked, so eventNum must not be negative.
    /// </summary>
    public int GetDoingConditionIndex(int eventNum, out int eventIdx, out int eventCondition)
    {
        eventIdx = -1;
        eventCondition = -1;

        int index = -1;
        if (eventNum < m_EventPanel.Count)
        {
            for (int i = 0; i < m_EventItem[eventNum].Count; ++i)
            {
                if (m_EventItem[eventNum][i].state == 0) // doing is 0
                {
                    eventIdx = m_EventItem[eventNum][i].event_idx;
                    eventCondition = m_EventItem[eventNum][i].event_condition;
                    index = i;
                    break;
                }
            }
        }

        return index;
    }

    /// <summary>
    /// Counts items in states 0, 1 and 2 into the three outputs and ignores any other state. The
    /// result is true in every case, and all counts stay 0 when eventNum is not below the panel
    /// count.
    /// </summary>
    public bool GetEventState(int eventNum, out int state0, out int state1, out int state2)
    {
        bool isDoing = true;
        state0 = 0;
        state1 = 0;
        state2 = 0;
        if (eventNum < m_EventPanel.Count)
        {
            for (int i = 0; i < m_EventItem[eventNum].Count; ++i)
            {
                if (m_EventItem[eventNum][i].state == 0)
                {
                    ++state0;
                }
                else if (m_EventItem[eventNum][i].state == 1)
                {
                    ++state1;
                }
                else if (m_EventItem[eventNum][i].state == 2)
                {
                    ++state2;
                }
            }
        }

        return isDoing;
    }


    public bool GetSeasonMedalName(uint medal_id, out string name)
    {
        name = string.Empty;
        // On a miss, TryGetValue sets name to null, so callers get null, not an empty string,
        // together with false.
        if (m_DicMedalName.TryGetValue(medal_id, out name))
        {
            return true;
        }

        return false;
    }


	public int GetAILevelTable(int l_point, int rarity)
	{
		// Walks thresholds in dictionary enumeration order and uses the first one above l_point,
		// so the table must enumerate in ascending order. With the default table, l_point 700
		// passes 200 and 600 and stops at 1100, returning entry rarity - 1 of its list. An l_point
		// at or above every threshold returns 999, and a rarity outside the list, such as 0, is
		// caught and also returns 999.
		int id = 999;
		try
		{
			foreach (var iter in m_AILevelTable)
			{
				if (l_point < iter.Key)
				{
					id = iter.Value [rarity - 1];
					break;
				}
			}
		}
		catch
		{
			id = 999;
			Debug.LogErrorFormat ("out of range m_AILevelTable [{0} , {1}]", l_point - 1, rarity - 1);
		}
		return id;
	}

	public Dictionary<int, int> GetLeagueCookieRequest(int grade)
	{
		Dictionary<int, int> result;
		// Null for a grade with no support rows.
		m_SupportCookie.TryGetValue (grade, out result);
		return result;
	}


	public int GetCookieSupportReward(int rarity)
	{
		int result = 0;
		// Returns 0 when the rarity has no reward row.
		m_RewardSupportCookie.TryGetValue (rarity, out result);
		return result;
	}

    #endregion
    public string GetBundleVersion()
    {
        string key = string.Empty;

        // Each entry becomes one line of the form key = value followed by a newline; an empty
        // table gives an empty string.
        foreach(var iter in m_BundleVersion)
        {
            key += string.Format("{0} = {1} \n", iter.Key, iter.Value);
        }

        return key;
    }

    /// <summary>
    /// Each Save overload writes the value and flushes PlayerPrefs to storage at once.
    /// </summary>
    public void Save(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
    }

    public void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key , value);
        PlayerPrefs.Save();
    }

    public void Save(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stored as text; bool.ToString gives True or False, which the bool Load overloads parse back.
    /// </summary>
    public void Save(string key, bool value)
    {
        PlayerPrefs.SetString(key, value.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// DateTime.ToString uses the current culture, and the DateTime Load parses with it, so a value
    /// saved under one culture may not parse under another.
    /// </summary>
    public void Save(string key, System.DateTime value)
    {
        PlayerPrefs.SetString(key, value.ToString());
        PlayerPrefs.Save();
    }

    public void Load(string key, out float value, float defaultValue = 0f)
    {
        value = PlayerPrefs.GetFloat(key, defaultValue);
    }
    public float Load(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public void Load(string key, out int value, int defaultValue = 0)
    {
        value = PlayerPrefs.GetInt(key, defaultValue);
    }
    public int Load(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public void Load(string key, out string value, string defaultValue = "")
    {
        value = PlayerPrefs.GetString(key, defaultValue);
    }
    public string Load(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    /// <summary>
    /// When the stored text is not a bool, value ends false rather than defaultValue.
    /// </summary>
    public void Load(string key, out bool value, bool defaultValue = false)
    {
        bool.TryParse(PlayerPrefs.GetString(key, defaultValue.ToString()), out value);
    }
    /// <summary>
    /// Returns defaultValue when the key is absent; stored text that fails to parse returns false.
    /// </summary>
    public bool Load(string key, bool defaultValue = false)
    {
        bool result = false;
        if(bool.TryParse(PlayerPrefs.GetString(key, defaultValue.ToString()), out result))
        {
            return result;
        }

        return false;
    }
    /// <summary>
    /// Backslashes and double quotes are turned into spaces and trimmed away before parsing, so a
    /// number saved with surrounding quotes still reads as that number; any other text that fails
    /// to parse gives defaultValue.
    /// </summary>
    public void Load(string key, out ulong idx, ulong defaultValue = 0)
    {
        ulong result = 0;
        string value = PlayerPrefs.GetString(key, defaultValue.ToString());
        value = value.Replace('\\', ' ');
        value = value.Replace('"', ' ');
        value = value.Trim();

        if (ulong.TryParse (value, out result))
        {
            idx = result;
        }
        else
        {
            idx = defaultValue;
        }
    }

    public void Load(string key, out System.DateTime value, System.DateTime defaultValue = default(System.DateTime))
    {
        // On a parse failure, TryParse sets value to DateTime.MinValue rather than defaultValue.
        System.DateTime.TryParse(PlayerPrefs.GetString(key, defaultValue.ToString()), out value);
    }


    /// <summary>
    /// Removes the key and flushes at once, like the Save overloads.
    /// </summary>
    public void Delete(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Maps a store product id to its price text; filled by SetPaymentShopInfo and read by
    /// SetShopInfo for payment rows.
    /// </summary>
    private Dictionary<string, string> m_idPrice = null;
}
