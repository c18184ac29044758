/*
 * Sets the base and bundle URLs from the version check, then starts login with the stored user id
 * and login type.
 */
using UnityEngine;
using SimpleJSON;

public class VersionCheckModule : BaseNetworkInterface
{
    public void Excute(JSONNode node)
    {
        Debug.Log(string.Format("baseUrl : {0}  bundleUrl : {1}", node["url"].Value, node["bundle_url"].Value));
        Singleton<NetworkManager>.Instance.SetUrl(node["url"].Value, node["bundle_url"].Value);
		Singleton<NetworkManager>.Instance.Login(AlvaraManager.Instance.m_AlvaraUserId, AlvaraManager.Instance.m_LoginType);
    }
}
