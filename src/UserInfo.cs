/*
 * Models user data that is read from SimpleJSON nodes or built locally. UserInfo reads the common
 * fields from a node, and GameUserInfo adds a dictionary of owned cookies keyed by cookie id.
 * OtherGameUesrInfo fills another player's fields from constructor arguments and can hold one
 * deck. UserCookie, UserDeck, UserOven and UserMission are small records that are parsed from JSON
 * or adjusted by local calls; UserDeck keeps cookie ids in a positional list that its setters edit
 * in place.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


/// <summary>
/// 유저에 대한 공통 정보
/// </summary>
public class UserInfo
{
    /// <summary>
    /// SetUserInfo is virtual and is called from this constructor, so a subclass override runs
    /// before the subclass's own constructor body; a null node leaves every property at its
    /// default.
    /// </summary>
    public UserInfo(JSONNode node = null)
    {
        SetUserInfo(node);
    }

    public virtual void SetUserInfo(JSONNode node)
    {
        if (node == null)
            return;
        user_idx = node["user_idx"].Asulong;
        level = node["level"].Asbyte;
        nick_name = node["nick_name"].Value;
        grade = node["l_grade"].Asbyte;
        identify_code = node["identify_code"].Value;
        cookie_id = node["cookie_id"].Asushort;
    }

    public ulong user_idx
    {
        get;
        set;
    }
    public byte grade
    {
        get;
        set;
    }
    public int level
    {
        get;
        set;
    }
    public ushort cookie_id
    {
        get;
        set;
    }
    public string nick_name
    {
        get;
        set;
    }
    public string club_name
    {
        get;
        set;
    }
    public string identify_code
    {
        get;
        set;
    }
    public void SetNickName(string _name)
    {
        nick_name = _name;
    }
}
/// <summary>
/// 게임을 하기 위한 추가정보
/// 쿠키 리스트
/// </summary>
public class GameUserInfo : UserInfo
{
    private Dictionary<ushort, UserCookie> m_CookieDictionary;

    public GameUserInfo() : base(null)
    {
        
    }

    /// <summary>
    /// Builds a new, empty cookie dictionary after the base fields are read, even when node is
    /// null, so the dictionary exists once construction finishes; calling this again later discards
    /// every cookie already stored.
    /// </summary>
    public override void SetUserInfo(SimpleJSON.JSONNode node)
    {
        base.SetUserInfo(node);
        
        m_CookieDictionary = new Dictionary<ushort, UserCookie>();
    }

    public Dictionary<ushort, UserCookie> CookieDictionary
    {
        get
        {
            return m_CookieDictionary;
        }
    }

    /// <summary>
    /// 쿠키를 설정함
    /// </summary>
    public void SetUserCookieInfo(JSONNode node)
    {
        // Stores the parsed cookie as a new object, added or assigned over the existing key
        // depending on Utility.CheckDictionary, so any earlier instance and its isNew flag are
        // replaced.
        UserCookie info = new UserCookie(node);
        if (Utility.CheckDictionary(info.id, m_CookieDictionary))
            m_CookieDictionary.Add(info.id, info);
        else
            m_CookieDictionary[info.id] = info;
    }

    /// <summary>
    /// 쿠키를 설정함 로컬에서 사용
    /// </summary>
    public void SetUserCookieInfo(ushort id, int level, int count = 0)
    {
        UserCookie info = null;
        // Unlike the JSON overload, this updates an existing cookie in place and keeps its isNew
        // flag; a missing cookie is added with isNew false.
        if (m_CookieDictionary.TryGetValue(id, out info))
        {
            info.SetInfo(level, count);
        }
        else
        {
            m_CookieDictionary.Add(id, new UserCookie(id, level, count));
        }
    }

    /// <summary>
    /// 쿠키 정보를 가지고옴
    /// </summary>
    public UserCookie GetUserCookieInfo(ushort id)
    {
        // Returns null when the id is not in the dictionary.
        UserCookie info = null;
        m_CookieDictionary.TryGetValue(id, out info);
        return info;
    }
    /// <summary>
    /// 개수를 증가 시킴
    /// </summary>
    public void AddCookieCount(ushort id, int count, bool isNew = false)
    {
        UserCookie info = null;
        // An owned cookie only gains count and keeps its level, while a missing one is created at
        // level 1. Example: with id 5 absent, AddCookieCount(5, 3, true) gives level 1, count 3,
        // isNew true, and a second call with 2 makes count 5.
        if (m_CookieDictionary.TryGetValue(id, out info))
        {
           info.AddCount(count);
        }
        else
        {
            m_CookieDictionary.Add(id, new UserCookie(id, 1, count, isNew));
        }
    }
    /// <summary>
    /// 유저가 가지고 있는 덱정보를 가지고 옴
    /// </summary>
    public virtual UserDeck GetCurrentDeck
    {
        get
        {
            // The base class has no deck and returns null; OtherGameUesrInfo overrides this.
            return null;
        }
    }

}
/// <summary>
/// 다른 유저 정보
/// </summary>
public class OtherGameUesrInfo : GameUserInfo
{
    public int point;
    public ulong club_idx;
    public ushort club_mark;
    public string country;
    public uint seasonMedal;

    private UserDeck m_Deck;

    public OtherGameUesrInfo(
        ulong _idx,
        int _level,
        string _name,
        int _cookie_id,
        string _country,
        uint medal,
        int _point = 0,
        ulong _club_idx = 0,
        ushort _club_mark = 0,
        string _club_name = ""
        )
    {
        user_idx = _idx;
        level = _level;
        nick_name = _name;
        cookie_id = (ushort)_cookie_id;
        point = _point;
        country = _country;
        club_idx = _club_idx;
        club_mark = _club_mark;
        club_name = _club_name;
        seasonMedal = medal;
    }

    public void CreateDeck(int num, List<ushort> c_ids)
    {
        // Passes num as the formation number, so deck_num is 0. The deck keeps the same c_ids list
        // instance, so later edits through either reference affect both.
        m_Deck = new UserDeck(num, c_ids);
    }
    public override UserDeck GetCurrentDeck
    {
        get
        {
            if(m_Deck == null)
            {
                return null;
            }
            return m_Deck;
        }
    }
}

/// <summary>
/// 유저 쿠키 정보
/// </summary>
public class UserCookie
{
    public UserCookie(SimpleJSON.JSONNode node)
    {
        id = node["c_id"].Asushort;
        level = node["level"].AsInt;
        count = node["count"].AsInt;
    }
    public UserCookie(ushort _id, int _level = 1, int _count = 0, bool _isNew = false)
    {
        id = _id;
        level = _level;
        count = _count;
        isNew = _isNew;
    }

    public ushort id
    {
        get;
        protected set;
    }

    public int level
    {
        get;
        protected set;
    }

    public int count
    {
        get;
        protected set;
    }

    public bool isNew
    {
        get;
        set;
    }

    public void SetInfo(int _level, int _count)
    {
        level = _level;
        count = _count;
    }

    public void AddCount(int _count)
    {
        count += _count;
    }
}
/// <summary>
/// 게임에 대한 덱 정보
/// </summary>
public class UserDeck
{
    public UserDeck()
    {
        // Starts with four zero ids so the positional setters below have slots to write into.
        CookieIDList = new List<ushort>(new ushort[4]);
    }

    public UserDeck(JSONNode node)
    {
        // With a null node, CookieIDList stays null: SetDeck by index then does nothing, while
        // SetDeck(UserDeck) and SetCookies would throw on the null list.
        if(node == null)
        {
            return;
        }

        deck_num = node["deck_num"].AsInt;
        formation_num = node["formation_num"].AsInt;
        CookieIDList = Utility.GetSplit<ushort>(node["c_ids"].Value,',');
    }

    public UserDeck(int _formation_num, List<ushort> c_ids)
    {
        deck_num = 0;
        formation_num = _formation_num;
        CookieIDList = c_ids;
    }

    public int deck_num
    {
        get;
        protected set;
    }
    public int formation_num
    {
        get;
        protected set;
    }
    public List<ushort> CookieIDList
    {
        get;
        protected set;
    }

    /// <summary>
    /// Copies element by element into this deck's existing list, so that list must hold at least as
    /// many entries as the source; any extra entries here keep their old ids.
    /// </summary>
    public void SetDeck(UserDeck deck)
    {
        deck_num = deck.deck_num;
        formation_num = deck.formation_num;
        for (int i = 0; i < deck.CookieIDList.Count; i++)
            CookieIDList[i] = deck.CookieIDList[i];
    }

    public void SetDeck(int deck_idx, ushort cookie_idx)
    {
        if (this.CookieIDList == null || this.CookieIDList.Count <= deck_idx || deck_idx < 0)
            return;

        // A cookie that is already in the deck is swapped with the target slot instead of
        // duplicated. Example: [3,7,9,0] with SetDeck(0, 9) finds 9 at index 2 and becomes
        // [9,7,3,0], while SetDeck(3, 5) with 5 absent gives [3,7,9,5].
        bool prev_contain = this.CookieIDList.Contains(cookie_idx);
        if (prev_contain)
        {
            int prev_cookie_idx = this.CookieIDList.IndexOf(cookie_idx);
            ushort tmp = this.CookieIDList[deck_idx];
            this.CookieIDList[deck_idx] = this.CookieIDList[prev_cookie_idx];
            this.CookieIDList[prev_cookie_idx] = tmp;
        }
        else
            this.CookieIDList[deck_idx] = cookie_idx;
    }

    /// <summary>
    /// Parses a comma-separated id string and overwrites slots from index 0. The list must be at
    /// least as long as the parsed result, and a null parse leaves the deck unchanged.
    /// </summary>
    public void SetCookies(string c_ids)
    {
        List<ushort> value = Utility.GetSplit<ushort>(c_ids, ',');
        if (value == null)
        {
            return;
        }
        for (int i = 0; i < value.Count; i++)
        { 
            CookieIDList[i] = value[i];
        }
    }

    public void SetFormation(int num)
    {
        formation_num = num;
    }
}
/// <summary>
/// 유저 오븐 정보
/// </summary>
public class UserOven
{
    public UserOven(JSONNode node)
    {
        SetInfo(node);
    }

    public int oven_id
    {
        get;
        protected set;
    }

    public int open_count
    {
        get;
        protected set;
    }

    public long remain_time
    {
        get;
        protected set;
    }

    public System.DateTime last_update_date
    {
        get;
        protected set;
    }

    /// <summary>
    /// Reads fields with no null check, so the node must be non-null.
    /// </summary>
    public void SetInfo(JSONNode node)
    {
        oven_id = node["oven_id"].AsInt;
        open_count = node["open_count"].AsInt;
        remain_time = node["remain_time"].Aslong;
        last_update_date = node["last_update_date"].AsDateTime;
    }

    public void AddCount(int _count)
    {
        SetCount(open_count + _count);
    }

    public void SetCount(int _count)
    {
        open_count = _count;
    }

    /// <summary>
    /// Clamps at zero: with remain_time at 20, AddSecond(-30) gives 0, not -10.
    /// </summary>
    public void AddSecond(int _sec)
    {
        remain_time += _sec;
        if (remain_time < 0)
            remain_time = 0;

    }

    public void SetSecond(int _sec)
    {
        remain_time = _sec;
        if (remain_time < 0)
            remain_time = 0;
    }
}
/// <summary>
/// 미션 정보
/// </summary>
public class UserMission
{
    public int mission_id;
    public int mission_result;
    public int status;
    public UserMission(JSONNode node)
    {
        mission_id = node["mission_id"].AsInt;
        mission_result = node["mission_result"].AsInt;
        status = node["status"].AsInt;
    }
    public UserMission(int _mission_id, int _mission_result, int _status)
    {
        mission_id = _mission_id;
        mission_result = _mission_result;
        status = _status;
    }
}
