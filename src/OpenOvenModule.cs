/*
 * Applies an oven opening: adds its contents, stores the oven state by id, refreshes the stadium
 * and shop views, shows the result popup and passes mission_list to AchievementMgr.
 */
using SimpleJSON;
using UnityEngine;

public class OpenOvenModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        AccountManager.AddCostList(node["oven_info"], false);

		AccountManager.SetOvenInfoByID(node);

        StadiumPanel.UpdateOvenStateCommand();
        OpenBoxPopupPanel.OpenCommand(node["oven_info"], node["oven_id"].AsInt, false);
        ShopPanel.UpdateCookieListCommand();

        SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
        SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        
    }
}
