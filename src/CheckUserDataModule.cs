/*
 * Resolves an account-link check by its isRestart code. Code 0 only re-enables the settings
 * panel's Facebook button, code 1 asks the player whether to load the linked account, and code 2
 * saves the linked account's data directly. The response is kept in a field so the popup
 * callbacks, which run later, can still read it.
 */
using SimpleJSON;
using UnityEngine;

public class CheckUserDataModule : BaseNetworkInterface
{
    /// <summary>
    /// Last response for codes 1 and 2; SetLocalDataByFacebookId reads pub_id, token, language_code
    /// and country_code from it.
    /// </summary>
    JSONNode _resultNode;


    public void Excute(JSONNode node)
    {
        switch (node["isRestart"].Asbyte)
        {   
            case 0:     //Ignore, mergeResult is initial Data
                Setting setting = UIManager.Instance.GetPanel<Setting>(UIKey.popup_setting);
                if (setting)
                {
                    setting.SetFacebookBtn(true);
                }
                break;
            case 1:     //ReLogin, mergeResult is FBaccount
                _resultNode = node;
                // The load_data text takes the linked account's level as {0} and its nick name as
                // {1}.
                string localizestring = string.Format(DataManager.Instance.GetLanguage("load_data"),node["level"].Value,node["nick_name"].Value);
                // Confirming relogs in with the linked account; cancelling falls back to a visitor
                // login.
                NoticeYesNoPopupPanel noticePanel = UIManager.Instance.OpenNoticeYesNoPopupPanelWithText(localizestring, ReLoginByFacebookId);
                if (noticePanel)
                {
                    noticePanel.SetCancelEvent(ReLoginByVisitorId);
                }
                break;
            case 2:     //Restart, mergeResult is FBaccount
                _resultNode = node;
                SetLocalDataByFacebookId();
                break;
        }
    }

    /// <summary>
    /// Stores the linked id and token on AlvaraManager and persists the id, language and country
    /// codes; it does not reload, so code 2 only saves.
    /// </summary>
    void SetLocalDataByFacebookId()
    {
        AlvaraManager.Instance.SetIDinfo(_resultNode["pub_id"].Value, _resultNode["token"].Value);
        DataManager.Instance.Save(DataKey.ID, _resultNode["pub_id"].Value);
        DataManager.Instance.Save(DataKey.LanguageCode, _resultNode["language_code"].Value);
        DataManager.Instance.Save(DataKey.CountryCode, _resultNode["country_code"].Value);
    }

    void ReLoginByFacebookId()
    {
        SetLocalDataByFacebookId();
        SystemManager.Instance.Reload(isClear: false);
    }

    /// <summary>
    /// Logs out and back in as a visitor, saves that login type and reports the bind as failed.
    /// </summary>
    void ReLoginByVisitorId()
    {
        AlvaraManager.Instance.CallLogoutAndLogin(LoginType.visitor);
        DataManager.Instance.Save(DataKey.LoginType, (int)LoginType.visitor);
        AlvaraManager.Instance.BindFailed();
    }
}
