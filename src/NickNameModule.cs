/*
 * Completes account creation: stores the chosen nick name and login data, posts both login and
 * join records, and hides the nickname popup.
 */
using UnityEngine;
using SimpleJSON;

public class NickNameModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        AccountManager.SetNickName(node["nick_name"].Value);

        Singleton<NetworkManager>.Instance.setLoginData(node);
		Singleton<NetworkManager>.Instance.PostFormDataToAlvara(AlvaraLogType.ALVARA_LOGIN);
		Singleton<NetworkManager>.Instance.PostFormDataToAlvara(AlvaraLogType.ALVARA_JOIN);

        UIManager ui_mgr = UIManager.Instance;
        ui_mgr.HidePanel(UIKey.popup_nickname);
    }
}
