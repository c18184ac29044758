/*
 * Stores the event list and, once a nick name is set, marks login as finished on NetworkManager.
 */
using UnityEngine;
using SimpleJSON;

public class GetEventListModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        DataManager.Instance.SetEventInfo(node["eventList"]);
        if (false == string.IsNullOrEmpty(AccountManager.nick_name))
        {
            NetworkManager.Instance.isLoginSuccess = true;      //login 통신의 순서보장은 event_list가 마지막이다.
        }
    }
}
