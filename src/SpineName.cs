/*
 * Builds Spine animation names for cookies, ovens and screen banners; screen_ani_type reads the
 * system language code, and its result selects which banner variant screen_ani returns.
 */
using System;
using UnityEngine;
#region Structs
public struct SpineName
{
    #region Methods
    public static string cookie(CookieInfo info)
    {
        return string.Format("cha_{0}", info.name);
    }
    public static int screen_ani_type()
    {
        // Returns 1 or 2 for the two matched language codes and 0 otherwise, the type values
        // screen_ani accepts.
        int return_value = 0;
        if (SingletonObject<SystemManager>.Instance.LanguageCode.Equals("CNS")) return_value = 1;
        if (SingletonObject<SystemManager>.Instance.LanguageCode.Equals("CNT")) return_value = 2;
        return return_value;
    }

    /// <summary>
    /// Type 0 always gives screen_ plus the enum name. Otherwise the kill and critical banners take
    /// _chn on 1 and _chn1 on 2, foul, timeup and goal take _chn on any nonzero type, and all other
    /// cases return empty.
    /// </summary>
    public static string screen_ani(ScreenAni ani, int type = 0)
    {
        if (type == 0) return string.Format("screen_{0}", ani.ToString());
        else
        {
            string return_value = string.Empty;
            switch (ani)
            {
                case ScreenAni.critical:
                case ScreenAni.doublekill:
                case ScreenAni.triplekill:
                case ScreenAni.allkill:
                    if (type == 1) return_value = string.Format("screen_{0}_chn", ani.ToString());
                    else if (type == 2) return_value = string.Format("screen_{0}_chn1", ani.ToString());
                    break;
                case ScreenAni.foul:
                    return_value = string.Format("screen_{0}_chn", ani.ToString());
                    break;
                case ScreenAni.timeup:
                    return_value = string.Format("screen_{0}_chn", ani.ToString());
                    break;
                case ScreenAni.goal:
                    return_value = string.Format("screen_{0}_chn", ani.ToString());
                    break;
            }
            return return_value;
        }
    }

    public static string oven(int type)
    {
        // Type 125 becomes oven_6; every other type is used as is, so 3 gives oven_3.
        int _value = 0;
        switch (type)
        {
            case 125:
                _value = 6;
                break;
            default:
                _value = type;
                break;
        }

        return string.Format("oven_{0}", _value);
    }
    #endregion Methods
}
#endregion
