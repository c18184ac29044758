/*
 * Applies a cookie upgrade: updates the cookie, remaining jewels and gold, rewards, user level and
 * formations, refreshes the views, and opens the cookie level-up popup.
 */
using UnityEngine;
using SimpleJSON;

public class UpgradeCookieModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        ushort cId = node["id"].Asushort;

		AccountManager.SetCookieInfo(cId, node);
		AccountManager.SetRewardJewelForRemain( node["remain_jewel"].AsInt );
		AccountManager.SetRewardGoldForRemain( node["remain_gold"].AsInt );
		AccountManager.AddCostList(node["cookie_reward"],true);
		AccountManager.AddCostList(node["level_reward"],true);
        AccountManager.SetUserLevel(node);
        AccountManager.AppendFormation(node["new_formation"]);
        
        LobbyPanel.UpdateGoodsCommand();
		CookiePanel.UpdateCookieInfoCommand();
		CookieInfoPopupPanel.RefreshCookieCommand();

		
        UIManager ui_mgr = UIManager.Instance;
		CookieLvUPPopupPanel levelUpPanel = ui_mgr.OpenPanel<CookieLvUPPopupPanel>( UIKey.popup_levelup_cookie );
		if ( levelUpPanel )
		{
            levelUpPanel.SetInfo( cId );
		}

        // The player level-up popup is only created here, not opened; it gets its info only when
        // level_reward exists.
        PopupPlayerLevelUp up_panel = ui_mgr.CreatePanel<PopupPlayerLevelUp>(UIKey.popup_levelup_player);
        if(up_panel && node["level_reward"] != null)
        {
            up_panel.SetInfo(node["level_reward"], node["new_formation"]);
        }
    }
}
