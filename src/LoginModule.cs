/*
 * Handles login: with no existing account it only opens the nickname popup; otherwise it stores
 * the login data and posts a login record.
 */
using UnityEngine;
using SimpleJSON;

public class LoginModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        bool isExistAccount = node["exist_account"].AsBool;
        if (false == isExistAccount)
        {
            UIManager ui_mgr = UIManager.Instance;
            ui_mgr.OpenPanel(UIKey.popup_nickname);

            return;
        }

        Singleton<NetworkManager>.Instance.setLoginData(node);
		Singleton<NetworkManager>.Instance.PostFormDataToAlvara(AlvaraLogType.ALVARA_LOGIN);
    }
}
