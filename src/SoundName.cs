/*
 * Maps game events to sound clip names built from fixed strings, enum names or numbers; callers
 * pass an enum or id and receive a name, empty when nothing matches.
 */
using System;
using UnityEngine;
#region Structs
public struct SoundName
{
    #region Methods
    /// <summary>
    /// Only rare, hero and legend rarities have an open sound, named after the enum member; any
    /// other value gives null, unlike the empty string the other methods return.
    /// </summary>
    public static string oven_open(int rarity)
    {
        CookieRarity cookie_rarity = (CookieRarity)rarity;
        switch (cookie_rarity)
        {
            case CookieRarity.rare:
            case CookieRarity.hero:
            case CookieRarity.legend:
                return string.Format("fx_lobby_open_{0}", cookie_rarity.ToString());
            default:
                return null;
        }
    }
    public static string ingame_bgm(int league)
    {
        // League 3 yields bgm_ingame_st03 because D2 pads to two digits.
        return string.Format("bgm_ingame_st{0:D2}", league);
    }
    public static string ingame_kill(ScreenAni type)
    {
        string return_value = string.Empty;
        switch (type)
        {
            case ScreenAni.allkill: return_value = "fx_game_kill_all"; break;
            case ScreenAni.triplekill: return_value = "fx_game_kill_tripple"; break;
            case ScreenAni.doublekill: return_value = "fx_game_kill_double"; break;
        }
        return return_value;
    }
    public static string ingame_goal(GoalOpenType type)
    {
        string return_value = string.Empty;
        // Unity's integer Range excludes the maximum, so index is 1 or 2, picking fx_game_goal_01
        // or fx_game_goal_02 at random.
        int index = UnityEngine.Random.Range(1, 3);
        switch (type)
        {
            case GoalOpenType.goal: return_value = string.Format("fx_game_goal_{0:D2}", index); break;
            case GoalOpenType.excellent: return_value = "fx_game_goal_exellent"; break;
            case GoalOpenType.goodshot: return_value = "fx_game_goal_goodshot"; break;
            case GoalOpenType.niceshot: return_value = "fx_game_goal_niceshot"; break;
            case GoalOpenType.wonderful: return_value = "fx_game_goal_wonderful"; break;
        }
        return return_value;
    }
    public static string EmoteSound(int id)
    {
        // Ids 0 to 3 have sounds; any other id returns an empty string.
        string return_value = string.Empty;
        switch (id)
        {
            case 0: return_value = "fx_emote_thumb"; break;
            case 1: return_value = "fx_emote_crying"; break;
            case 2: return_value = "fx_emote_angry"; break;
            case 3: return_value = "fx_emote_surprised"; break;
        }
        return return_value;
    }
    #endregion Methods
}
#endregion
