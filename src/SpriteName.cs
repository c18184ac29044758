/*
 * Holds UI sprite names and builds the rest from cookie data, teams, costs, ovens and ids, mostly
 * by formatting a number or enum name into a fixed pattern. A few methods consult the DataManager
 * singleton for cookie data, medal names or localized text, and several fall back to a default
 * name when a lookup fails or a case is missing.
 */
using UnityEngine;
#region Structs
public struct SpriteName
{
    public readonly static string unknown_cookie = "img_cha_any";
    public readonly static string unknown_cookie_grade = "img_cha_mark1";
    public readonly static string dia = "img_dia";
    public readonly static string coin = "img_coin";
    public readonly static string dia_ani = "img_dia_01";
    public readonly static string coin_ani = "img_coin_01";
    /// <summary>
    /// Unlike the other names, this one is not readonly and can be reassigned at runtime.
    /// </summary>
    public static string unknown_cookie_type = "unknown_cookie_type";
    public readonly static string shop_list_bg_show_ad = "img_shop_list_bg1";
    public readonly static string shop_list_bg = "img_shop_list_bg";
    public readonly static string skill_active_arrow = "img_arrow_sp1";
    public readonly static string skill_deactive_arrow = "img_arrow_nor";
    public readonly static string draw = "img_ydraw";
    public readonly static string win = "img_ywin";
    public readonly static string lose = "img_ylose";

    #region Methods


    /// <summary>
    /// Uses the level 1 cookie data for the id; when none exists the sprite shows img_profile
    /// instead of a cookie image.
    /// </summary>
    public static void SetProfile(UISprite sprite, ushort cookie_id)
    {
        CookieInfo info = Singleton<DataManager>.Instance.GetCookieData(cookie_id, 1);
        if (info != null)  sprite.spriteName = cookie(info);
        else sprite.spriteName = "img_profile";
    }

    /// <summary>
    /// Gold id 3 gives img_coin_03 and jewel id 3 gives img_dia_03; any other cost type gives an
    /// empty name.
    /// </summary>
    public static string GetGoods(CostType type, int id)
    {
        string result = string.Empty;
        switch (type)
        {
            case CostType.GOLD: result = string.Format("img_coin_{0:D2}", id); break;
            case CostType.JEWEL: result = string.Format("img_dia_{0:D2}", id); break;
            default:
                break;
        }
        return result;
    }

    #region Resources/UIAtlas/object_cookie_sprite2/
    public static string cookie(CookieInfo cookie_info)
    {
        return string.Format("img_cha_{0}", cookie_info.name);
    }
    /// <summary>
    /// Returns lvup once the owned count reaches the level-up requirement, for example 10 against
    /// 10, and lv otherwise, including when either argument is null.
    /// </summary>
    public static string cookie_image_key(UserCookie user_cookie, cookie_levelupinfo lvinfo)
    {
        if (user_cookie != null
            && lvinfo != null
            && user_cookie.count >= lvinfo.count)
            return "lvup";
        return "lv";
    }
    /// <summary>
    /// Same rule for a bare card count; a null lvinfo always gives lv.
    /// </summary>
    public static string cookie_image_key(int cardCount, cookie_levelupinfo lvinfo)
    {
        if (lvinfo != null && cardCount >= lvinfo.count)
            return "lvup";
        return "lv";
    }
    public static string cookie_level(string nameKey)
    {
        return string.Format("img_icon_{0}", nameKey);
    }
    public static string exp_progress_bg(string nameKey)
    {
        return string.Format("img_progress_{0}_bg", nameKey);
    }
    public static string exp_progress(string nameKey)
    {
        return string.Format("img_progress_{0}", nameKey);
    }


    #endregion Resources/UIAtlas/object_cookie_sprite2/


    public static string cookie_grade_bg(CookieInfo cookie_info)
    {
        // Rarity 1 to 4 maps to blue, orange, red and violet backgrounds; any other rarity indexes
        // outside the array and throws.
        string[] images = new string[] { "img_pro_blue", "img_pro_orange", "img_pro_red", "img_pro_violet" };
        return images[cookie_info.rarity - 1];
    }

    #region Resources/UIAtlas/object_cookie_sprite1/
    public static string cookie_grade(CookieInfo cookie_info)
    {
        // Grade images count from zero, so rarity 1 gives img_grade0_cha.
        return string.Format("img_grade{0}_cha", cookie_info.rarity - 1);
    }
    public static string cookie_grade(int rarity)
    {
        return string.Format("img_grade{0}_cha", rarity - 1);
    }

    public static string hp_progress(Team_Color color)
    {
        // Enum arguments format as their member names, so the sprite name holds the team color's
        // name.
        return string.Format("img_pro_hp_{0}", color);
    }
    public static string league_ground(league_grade_info league_info)
    {
        return string.Format("img_stage{0:D2}", league_info.grade);
    }
    public static string selection_circle(Team_Color color)
    {
        return string.Format("img_range_{0}", color);
    }
    public static string cookie_type(Team_Color color, CookieType type)
    {
        return string.Format("img_type_{0}_{1}", color, type);
    }
    public static string cookie_type(CookieType type)
    {
        return string.Format("img_type_{0}", type);
    }
    public static string cookie_level(Team_Color color, int level)
    {
        // Level 7 gives img_lv_, then the color name, then _07.
        return string.Format("img_lv_{0}_{1:D2}", color, level);
    }
    public static string EmoticonAnimation(string EmoticonName)
    {
        // Drops the first eight characters of the emoticon name before formatting; a name shorter
        // than eight characters makes Remove throw.
        return string.Format("imo_{0}_000", EmoticonName.Remove(0, 8));
    }


    public static string Country(string country)
    {
        return string.Format("img_flg_{0}", country);
    }
    /// <summary>
    /// Returns the sprite name and reports its display size through the out parameters.
    /// </summary>
    public static string MailSender(int id, out int width, out int height)
    {
        string sprite_name = string.Empty;
        width = 0;
        height = 0;
        switch (id)
        {
            case 2:
            case 1:
                sprite_name = "img_shop_cha";
                width = 160;
                height = 197;
                break;
            case 1004: case 1005: case 1001: case 1006: case 1007: case 1002: case 1003:
                // These ids read a season medal sprite name from DataManager and use a 160 by 160
                // size.
                Singleton<DataManager>.Instance.GetSeasonMedalName((uint)id, out sprite_name);
                width = 160;
                height = 160;
                break;
        }
        // Any unlisted id, or a medal lookup that yields no name, falls back to the shop sprite at
        // 160 by 197.
        if (string.IsNullOrEmpty(sprite_name))
        {
            sprite_name = "img_shop_cha";
            width = 160;
            height = 197;
        }
        return sprite_name;
    }
    #endregion

    #region Resources/UIAtlas/AtlasIcon/

    public static string ClubMark(int type)
    {
        return string.Format("club_mark_{0:D2}", type);
    }

    public static string Oven(OvenType type)
    {
        string _image = "img_oven_";
        string _last = string.Empty;
        // Multi oven shares the free image and Coupon shares the giant image; unlisted types also
        // fall back to free.
        switch (type)
        {
            case OvenType.Free: _last = "free"; break;
            case OvenType.League: _last = "league"; break;
            case OvenType.MutiOven: _last = "free"; break;
            case OvenType.Normal: _last = "premium"; break;
            case OvenType.Rare: _last = "magic"; break;
            case OvenType.SuperRare: _last = "giant"; break;
            case OvenType.Event: _last = "event"; break;
            case OvenType.Club: _last = "club"; break;
            case OvenType.Gold: _last = "gold"; break;
            case OvenType.Coupon: _last = "giant"; break;
            default: _last = "free"; break;
        }
        return string.Format("{0}{1}", _image, _last);
    }

    public static string OvenLanguage(int type)
    {
        string _image = string.Empty;
        // Only six oven types have localized names; Event, Club, Gold, Coupon and any other value
        // return an empty string.
        switch ((OvenType)type)
        {
            case OvenType.Free: _image = Singleton<DataManager>.Instance.GetLanguage("cookie_oven"); break;
            case OvenType.League: _image = Singleton<DataManager>.Instance.GetLanguage("league_oven"); break;
            case OvenType.MutiOven: _image = Singleton<DataManager>.Instance.GetLanguage("cookie_oven"); break;
            case OvenType.Normal: _image = Singleton<DataManager>.Instance.GetLanguage("normal_oven"); break;
            case OvenType.Rare: _image = Singleton<DataManager>.Instance.GetLanguage("rare_oven"); break;
            case OvenType.SuperRare: _image = Singleton<DataManager>.Instance.GetLanguage("super_rare_oven"); break;
        }
        return _image;
    }

    #endregion
    #endregion Methods
}
#endregion
