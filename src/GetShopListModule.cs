/*
 * Stores shop info and refreshes the shop views; before login has finished it continues the chain
 * by requesting the event list.
 */
using UnityEngine;
using SimpleJSON;

public class GetShopListModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        AccountManager.SetShopInfo(node);

        SystemManager.Instance.RefreshShopList();
        ShopPanel.RefreshShopItemListCommand();

        if (!Singleton<NetworkManager>.Instance.isLoginSuccess)
        {
            Singleton<NetworkManager>.Instance.getEventList();
        }

    }
}
