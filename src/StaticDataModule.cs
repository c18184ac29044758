/*
 * Stores static game data, opens the nickname popup if no nick name is set, then requests the shop
 * list.
 */
using UnityEngine;
using SimpleJSON;

public class StaticDataModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        DataManager.Instance.SetData(node);

        if (string.IsNullOrEmpty(AccountManager.nick_name))
        {
            UIManager ui_mgr = UIManager.Instance;
            ui_mgr.OpenPanel(UIKey.popup_nickname);
        }

        NetworkManager.Instance.getShopList();
    }
}
