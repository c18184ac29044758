/*
 * Applies a shop purchase response to account state: ad timers, rewards, jewel and gold balances.
 * It then either shows the opened oven or plays the cookie-buy animation, and finally passes
 * mission_list to AchievementMgr before refreshing the shop list.
 */
using UnityEngine;
using SimpleJSON;

public class BuyShopModule : BaseNetworkInterface
{
	public virtual void Excute(JSONNode node)
	{
		AccountManager.SetShopAdsTime(node);
		AccountManager.AddCostList(node["reward"],true);

		AccountManager.SetandAnimationJewel(node["jewel_count"].AsInt, isMove:true);
		AccountManager.SetandAnimationGold(node["gold_count"].AsInt, isMove:true);

		if ( node["oven_info"] != null )
		{
			AccountManager.AddCostList( node["oven_info"], true );
			AccountManager.SetOvenInfoByID( node );
			OpenBoxPopupPanel.OpenCommand( node["oven_info"], node["oven_id"].AsInt, false );
			ShopPanel.UpdateCookieListCommand();
		}
		else if ( node["reward"][0]["cost_type"].AsInt == (int)CostType.COOKIE )
		{
			CookieBuyPopupPanel cookieBuy = UIManager.Instance.OpenPanel<CookieBuyPopupPanel>( UIKey.popup_buy_cookie );
			if ( cookieBuy )
			{
				cookieBuy.BuyCookieAnimation(  );
			}
		}
        // SetInfo stores the mission states before UpdateAchievementComplete reports newly
        // completed ones to Google Play.
        SingletonObject<AchievementMgr>.Instance.SetInfo(node["mission_list"]);
        SingletonObject<AchievementMgr>.Instance.UpdateAchievementComplete(node["mission_list"]);

        ShopPanel.UpdateBuyItemListCommand();
	}
}
