/*
 * Builds oven effect names: types 1 and 2 get the red open effect, all others blue; idle names
 * append the rarity number.
 */
using UnityEngine;
#region Structs
public struct EffectName
{
    #region Methods
    public static string oven_open_effect(int oven_type)
    {
        string color = oven_type == 1 || oven_type == 2 ? "red" : "blue";
        return string.Format("oven_{0}_open", color);
    }
    public static string oven_idle_effect(int rarity)
    {
        return string.Format("oven_idle_{0}", rarity);
    }
    #endregion Methods
}
#endregion
