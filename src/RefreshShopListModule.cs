/*
 * Stores the refreshed shop info and the new jewel count, then updates the lobby goods display and
 * the shop item list.
 */
using UnityEngine;
using SimpleJSON;

public class RefreshShopListModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        AccountManager.SetShopInfo(node);
        AccountManager.SetJewel(node["jewel_count"].AsInt);
        
        LobbyPanel.UpdateGoodsCommand();
		ShopPanel.RefreshShopItemListCommand();
    }
}
