/*
 * Holds game-wide tuning values as static fields that any code can read at any time. Two setters
 * copy the values in from server JSON, each field through the Read overload that matches its type.
 * Each setter overwrites only the keys present in its node, so calling them again, or in either
 * order, merges values rather than resetting them, and the two setters never write the same
 * fields. Code that runs before the setters sees the initial values declared here.
 */
using SimpleJSON;

/// <summary>
/// Config values the server sends with getStaticData: static_data (SetStaticData) and the Data
/// object of shop_config[0] (SetShopStaticData). Each value is read from the key of its own name.
/// A key that is absent keeps the value already held; the defaults below are the ones the game
/// divides by, waits on or multiplies with, so a missing key does not stop play.
/// </summary>
public static class StaticData
{
	// ingame
	public static float MaxArrow100Len = 3f;
	public static float MaxArrow050Len = 1.5f;
	public static float MaxArrowCircleScale = 1f;
	public static float SyncTime_BaseInterval = 1f;
	public static float SyncTime_SubInterval = 0.2f;
	public static float HpWhiteOnTime = 0.1f;
	public static float HpWhiteOffTime = 0.1f;
	/// <summary>
	/// Fields with no initializer start at 0, false or null until the server supplies them;
	/// club_history_path is never written by either setter.
	/// </summary>
	public static float DeadAgoPercent;
	public static int DamageEventMin;
	public static int DamageEventMax;
	/// <summary>
	/// These start as string.Empty, so they are not null before SetStaticData runs.
	/// </summary>
	public static string DamageEffectSmall = string.Empty;
	public static string DamageEffectNormal = string.Empty;
	public static string DamageEffectLarge = string.Empty;

	/// <summary>
	/// The ingame_config_ values are read under their full field names, prefix included.
	/// </summary>
	public static float ingame_config_critical_min_speed;
	public static float ingame_config_critical_chance;
	public static float ingame_config_critical_damage = 1f;
	public static float ingame_config_ball_press_energy_up = 1f;
	public static float ingame_config_extra_add_c_power = 1f;
	public static float ingame_config_touch_coe_pow;
	public static float ingame_config_touch_coe_rot;
	public static float ingame_config_turn_end_loading_time = 3f;
	public static int ingame_config_goal_guide_limite_point;

	// club
	public static int club_max_count;
	public static int club_join_level;
	public static int club_create_level;
	public static int club_max_condition;
	public static int club_max_show_count;
	public static int club_max_mark_count;
	public static int club_request_cookie_time;
	public static bool club_create_isgold;
	/// <summary>
	/// Folder of the local club history files; set by AccountManager, not by the server.
	/// </summary>
	public static string club_history_path;

	public static int daily_max_gold;

	// shop
	public static float shop_config_cookie_multiple;
	/// <summary>
	/// The cshop refresh limits and price are ints, while shop_config_cookie_multiple is the only
	/// float of the group and refresh_ads_active the only bool.
	/// </summary>
	public static int shop_config_cshop_refresh_ads_max;
	public static int shop_config_cshop_refresh_jewel_max;
	public static int shop_config_cshop_refresh_jewel_price;
	public static bool shop_config_cshop_refresh_ads_active;

	public static void SetStaticData(JSONNode node)
	{
		// A null node returns before any Read, so every field keeps its current value;
		// SetShopStaticData does the same.
		if (node == null)
			return;

		// Each field is passed by ref so Read can assign it in place. The key string must match
		// the JSON key exactly for the value to be picked up.
		Read(node, "MaxArrow100Len", ref MaxArrow100Len);
		Read(node, "MaxArrow050Len", ref MaxArrow050Len);
		Read(node, "MaxArrowCircleScale", ref MaxArrowCircleScale);
		Read(node, "SyncTime_BaseInterval", ref SyncTime_BaseInterval);
		Read(node, "SyncTime_SubInterval", ref SyncTime_SubInterval);
		Read(node, "HpWhiteOnTime", ref HpWhiteOnTime);
		Read(node, "HpWhiteOffTime", ref HpWhiteOffTime);
		Read(node, "DeadAgoPercent", ref DeadAgoPercent);
		Read(node, "DamageEventMin", ref DamageEventMin);
		Read(node, "DamageEventMax", ref DamageEventMax);
		Read(node, "DamageEffectSmall", ref DamageEffectSmall);
		Read(node, "DamageEffectNormal", ref DamageEffectNormal);
		Read(node, "DamageEffectLarge", ref DamageEffectLarge);

		Read(node, "ingame_config_critical_min_speed", ref ingame_config_critical_min_speed);
		Read(node, "ingame_config_critical_chance", ref ingame_config_critical_chance);
		Read(node, "ingame_config_critical_damage", ref ingame_config_critical_damage);
		Read(node, "ingame_config_ball_press_energy_up", ref ingame_config_ball_press_energy_up);
		Read(node, "ingame_config_extra_add_c_power", ref ingame_config_extra_add_c_power);
		Read(node, "ingame_config_touch_coe_pow", ref ingame_config_touch_coe_pow);
		Read(node, "ingame_config_touch_coe_rot", ref ingame_config_touch_coe_rot);
		Read(node, "ingame_config_turn_end_loading_time", ref ingame_config_turn_end_loading_time);
		Read(node, "ingame_config_goal_guide_limite_point", ref ingame_config_goal_guide_limite_point);

		Read(node, "club_max_count", ref club_max_count);
		Read(node, "club_join_level", ref club_join_level);
		Read(node, "club_create_level", ref club_create_level);
		Read(node, "club_max_condition", ref club_max_condition);
		Read(node, "club_max_show_count", ref club_max_show_count);
		Read(node, "club_max_mark_count", ref club_max_mark_count);
		Read(node, "club_request_cookie_time", ref club_request_cookie_time);
		Read(node, "club_create_isgold", ref club_create_isgold);

		Read(node, "daily_max_gold", ref daily_max_gold);
	}

	public static void SetShopStaticData(JSONNode node)
	{
		if (node == null)
			return;

		// Only the shop fields are set here. SetStaticData does not touch them, so they change
		// only when this method runs.
		Read(node, "shop_config_cookie_multiple", ref shop_config_cookie_multiple);
		Read(node, "shop_config_cshop_refresh_ads_max", ref shop_config_cshop_refresh_ads_max);
		Read(node, "shop_config_cshop_refresh_jewel_max", ref shop_config_cshop_refresh_jewel_max);
		Read(node, "shop_config_cshop_refresh_jewel_price", ref shop_config_cshop_refresh_jewel_price);
		Read(node, "shop_config_cshop_refresh_ads_active", ref shop_config_cshop_refresh_ads_active);
	}

	// A missing key compares equal to null, and then the value is left as it is.
	static void Read(JSONNode node, string key, ref int value)
	{
		if (node[key] != null)
			value = node[key].AsInt;
	}

	static void Read(JSONNode node, string key, ref float value)
	{
		if (node[key] != null)
			value = node[key].AsFloat;
	}

	static void Read(JSONNode node, string key, ref bool value)
	{
		if (node[key] != null)
			value = node[key].AsBool;
	}

	/// <summary>
	/// Strings take the node's Value text instead of a numeric conversion.
	/// </summary>
	static void Read(JSONNode node, string key, ref string value)
	{
		if (node[key] != null)
			value = node[key].Value;
	}
}
