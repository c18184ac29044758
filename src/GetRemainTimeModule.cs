/*
 * Applies remaining-time data: the oven part goes to an existing stadium panel, and the shop part
 * sets the ad timers and the shop refresh time.
 */
using UnityEngine;
using SimpleJSON;


public class GetRemainTimeModule : BaseNetworkInterface
{

    public void Excute(JSONNode node)
    {
        var shopInfo = node["shop_remain"];
        var ovenInfo = node["oven_remain"];

        StadiumPanel sPanel = UIManager.Instance.GetPanel<StadiumPanel>(UIKey.StadiumPanel);
        if (sPanel)
        {
            sPanel.UpdateRemainTime(ovenInfo);           
        }

        AccountManager.gold_ads_time = shopInfo["gold_ads_time"].AsInt;
        AccountManager.jewel_ads_time = shopInfo["jewel_ads_time"].AsInt;
        // refresh_remind_time is seconds from now; 3600 gives an absolute UTC time one hour ahead.
        SystemManager.Instance.m_refresh_time = System.DateTime.UtcNow.AddSeconds((double)shopInfo["refresh_remind_time"].AsInt);
    }
}
