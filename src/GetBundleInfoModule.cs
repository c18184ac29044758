/*
 * Stores the bundleinfo part of the response, then tells SystemManager that login succeeded.
 */
using UnityEngine;
using SimpleJSON;

public class GetBundleInfoModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        var info = node["bundleinfo"];
        DataManager.Instance.SetBundleInfo( info);
        SystemManager.Instance.OnLoginSuccess();
    }
}
