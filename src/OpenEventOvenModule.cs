/*
 * Applies an event oven opening: adds its contents, shows the result popup, removes the gift
 * entry, updates missions and lowers the inventory and mail badges by one.
 */
using UnityEngine;
using SimpleJSON;

public class OpenEventOvenModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        AccountManager.AddCostList(node["oven_info"], false);


        // recv_type 0 passes oven_type with true; any other value passes oven_id with false.
        if (node["recv_type"].AsInt == 0)
        {
            OpenBoxPopupPanel.OpenCommand(node["oven_info"], node["oven_type"].AsInt, true);
        }
        else
        {
            OpenBoxPopupPanel.OpenCommand(node["oven_info"], node["oven_id"].AsInt, false);
        }

        PopupGiftbox.RemoveGiftInfoCommand();
        SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
        SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);
        PopupGiftbox.IncrementNewCountCommand((int)GiftBoxSpot.inventory, -1);
        StadiumPanel.IncrementNewCountCommand((int)SocialNew.mail, -1);
    }
}
